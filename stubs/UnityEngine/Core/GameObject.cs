// Stand-in for UnityEngine.GameObject (Unity engine): components, tag, layer, activation, the Find queries
// and SendMessage / BroadcastMessage, over the stand-in engine's object registry.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool _activeSelf = true;
        internal Scene sceneRef;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Attach(new Transform());
            Engine.Register(this);
            foreach (var c in components) AddComponent(c);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Scene scene => transform.parent != null ? transform.root.gameObject.sceneRef : sceneRef;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            Engine.Refresh(this);
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return ReplaceTransform(type);
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { r.m_Type0, r.m_Type1 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            var c = (Component)Activator.CreateInstance(type, true);
            Engine.InitSerialized(c);
            Attach(c);
            Engine.Added(c);
            return c;
        }

        // Unity swaps a GameObject's Transform for a RectTransform (a Transform subclass) when one is added.
        Component ReplaceTransform(Type type)
        {
            var old = transform;
            if (type.IsInstanceOfType(old)) return old;
            var t = (Transform)Activator.CreateInstance(type, true);
            t.go = this;
            components[0] = t;
            t.TakeOver(old);
            return t;
        }

        static bool Fits(Component c, Type t) => !c.destroyed && t.IsInstanceOfType(c);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => Fits(c, type));
        public T[] GetComponents<T>() => components.Where(c => Fits(c, typeof(T))).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(c => Fits(c, type)).ToArray();

        // Unity's GetComponentsInChildren always searches the object it is called on, active or not (self).
        IEnumerable<GameObject> Descendants(bool includeInactive, bool self = false)
        {
            if (!includeInactive && !activeInHierarchy && !self) yield break;
            yield return this;
            foreach (var child in transform.children.ToArray())
            foreach (var g in child.gameObject.Descendants(includeInactive)) yield return g;
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) =>
            Descendants(includeInactive, true).SelectMany(g => g.GetComponents(type)).ToArray();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => Descendants(includeInactive).SelectMany(g => g.GetComponents(typeof(T))).Cast<T>().FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }
        public T GetComponentInParent<T>() => GetComponentsInParent<T>().FirstOrDefault();

        public static GameObject Find(string name) => Engine.Find(name);
        public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        /// <summary>
        /// Any tag string is accepted here, and an undefined tag just matches nothing, giving an
        /// empty array, or null from FindWithTag. Unity throws for a tag that is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.All().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Engine.Message(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"SendMessage {methodName} has no receiver!");
        }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            for (var t = transform; t != null; t = t.parent) any |= Engine.Message(t.gameObject, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError($"SendMessage {methodName} has no receiver!");
        }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool any = false;
            foreach (var g in Descendants(false).ToArray()) any |= Engine.Message(g, methodName, value);
            if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError($"BroadcastMessage {methodName} has no receiver!");
        }
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
    }
}
