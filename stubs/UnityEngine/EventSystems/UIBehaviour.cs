// Stand-in for UnityEngine.EventSystems.UIBehaviour (Unity UI): the MonoBehaviour base of the UI components,
// with the life-cycle methods as overridable ones.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public virtual bool IsActive() => isActiveAndEnabled;

        protected virtual void OnValidate() { }
        protected virtual void Reset() { }
    }
}
