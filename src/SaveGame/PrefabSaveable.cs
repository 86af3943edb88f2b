using System;

namespace SaveGame
{
    /// <inheritdoc />
    /// <summary>
    ///     Can save/load the components on prefabs and create a new object based on that save data
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class PrefabSaveable : Attribute
    {
        /// <summary>
        /// Defaults to OnEnable, matching the default of Saveable.RegisterOn.
        /// </summary>
        public readonly Saveable.RegisterEvent RegisterOn;

        public PrefabSaveable(Saveable.RegisterEvent registerEvent = Saveable.RegisterEvent.OnEnable)
        {
            RegisterOn = registerEvent;
        }
    }
}
