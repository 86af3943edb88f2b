// Stand-in for Sirenix.OdinInspector (Odin Inspector): inspector attributes, markers with no behaviour outside the
// Unity editor, and SerializedMonoBehaviour, a MonoBehaviour whose extra serialization is not needed here.
using System;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class HideIfAttribute : Attribute
    {
        public readonly string Condition;
        public HideIfAttribute(string condition) { Condition = condition; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class ShowIfAttribute : Attribute
    {
        public readonly string Condition;
        public ShowIfAttribute(string condition) { Condition = condition; }
    }

    [AttributeUsage(AttributeTargets.All)] public sealed class DisableInEditorModeAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public sealed class ShowInInspectorAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class IndentAttribute : Attribute
    {
        public readonly int IndentLevel;
        public IndentAttribute(int indentLevel = 1) { IndentLevel = indentLevel; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class OnInspectorGUIAttribute : Attribute
    {
        public readonly string Action;
        public OnInspectorGUIAttribute() { }
        public OnInspectorGUIAttribute(string action) { Action = action; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class TabGroupAttribute : Attribute
    {
        public readonly string Tab;
        public TabGroupAttribute(string tab) { Tab = tab; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class MinMaxSliderAttribute : Attribute
    {
        public readonly float MinValue, MaxValue;
        public readonly bool ShowFields;
        public MinMaxSliderAttribute(float minValue, float maxValue, bool showFields = false) { MinValue = minValue; MaxValue = maxValue; ShowFields = showFields; }
    }

    public enum InlineEditorModes { GUIOnly }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class InlineEditorAttribute : Attribute
    {
        public readonly InlineEditorModes EditorMode;
        public bool Expanded { get; set; }
        public InlineEditorAttribute(InlineEditorModes editorMode) { EditorMode = editorMode; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ButtonAttribute : Attribute
    {
        public readonly string Name;
        public ButtonAttribute(string name) { Name = name; }
    }

    /// <summary>
    /// Odin's SerializedMonoBehaviour serializes fields that Unity cannot, such as dictionaries,
    /// through Unity's serialization callbacks. This one adds nothing to MonoBehaviour, so Unity
    /// saves no such field with a scene or prefab.
    /// </summary>
    public class SerializedMonoBehaviour : MonoBehaviour { }
}
