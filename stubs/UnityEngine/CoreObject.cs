// Stand-in for the Unity engine (UnityEngine): object model (Object, GameObject, Component, Behaviour, ScriptableObject). Not the real engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }
        public override string ToString() => GetType().Name + " '" + name + "'";

        internal Object Copy()
        {
            var o = (Object)MemberwiseClone();
            o.destroyed = false;
            return o;
        }

        static bool Dead(Object o) => (object)o == null || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);

        public static T Instantiate<T>(T original) where T : Object => (T)Host.Clone(original, null, false, null, default);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Host.Clone(original, parent, worldPositionStays, null, default);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Host.Clone(original, null, false, position, rotation);

        public static void Destroy(Object obj) => Destroy(obj, 0);
        public static void Destroy(Object obj, float t) { if (obj) Host.doomed.Add((obj, Time.now + t)); }
        public static void DestroyImmediate(Object obj) => Host.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.gameObject;
            if (g == null) return;
            g.transform.root.gameObject.keep = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T[] FindObjectsOfType<T>() where T : Object => Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
        public static Object FindObjectOfType(Type type) { var all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var g in Host.objects)
            {
                if (!g.activeInHierarchy) continue;
                if (type.IsInstanceOfType(g)) found.Add(g);
                foreach (var c in g.comps) if (type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> comps = new List<Component>();
        internal bool active = true, asset, keep;
        public string tag = "Untagged";
        public int layer;

        internal GameObject(string name, bool isAsset)
        {
            this.name = name;
            var t = new Transform();
            t.go = this;
            comps.Add(t);
            asset = isAsset;
            if (!isAsset) Host.Register(this);
        }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var t in components) AddComponent(t);
        }

        public Transform transform => (Transform)comps[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && ((object)transform.parentT == null || transform.parentT.go.activeInHierarchy);
        public void SetActive(bool value) => Host.ChangeHierarchy(this, () => active = value);

        public T AddComponent<T>() where T : Component => (T)Host.Add(this, typeof(T));
        public Component AddComponent(Type componentType) => Host.Add(this, componentType);

        public T GetComponent<T>() { foreach (var c in comps) if (c is T t) return t; return default; }
        public Component GetComponent(Type type) { foreach (var c in comps) if (type.IsInstanceOfType(c)) return c; return null; }
        public T[] GetComponents<T>() { var l = new List<T>(); foreach (var c in comps) if (c is T t) l.Add(t); return l.ToArray(); }

        internal void Walk(List<GameObject> into, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            into.Add(this);
            foreach (var c in transform.children) c.go.Walk(into, includeInactive);
        }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var l = GetComponentsInChildren<T>(includeInactive);
            return l.Length > 0 ? l[0] : default;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var tree = new List<GameObject>();
            Walk(tree, includeInactive);
            var l = new List<T>();
            foreach (var g in tree) l.AddRange(g.GetComponents<T>());
            return l.ToArray();
        }
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = transform; (object)t != null; t = t.parentT)
                if (includeInactive || t.go.activeInHierarchy) { var c = t.go.GetComponent<T>(); if (c != null) return c; }
            return default;
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (Host.Message(this, methodName, value, true) == 0 && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("no script on '" + name + "' has " + methodName + " for SendMessage");
        }

        // By name among active scene objects; "A/B/C" matches a path upwards, a leading "/" requires A to be a root.
        public static GameObject Find(string name)
        {
            var parts = name.TrimStart('/').Split('/');
            foreach (var g in Host.objects)
            {
                if (!g.activeInHierarchy) continue;
                var t = g.transform;
                int i = parts.Length - 1;
                while (i >= 0 && (object)t != null && t.go.name == parts[i]) { t = t.parentT; i--; }
                if (i < 0 && (!name.StartsWith("/") || (object)t == null)) return g;
            }
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Host.objects.FindAll(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public string tag { get => go.tag; set => go.tag = value; }

        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => go.GetComponentInParent<T>(includeInactive);

        public void SendMessage(string methodName) => go.SendMessage(methodName);
        public void SendMessage(string methodName, SendMessageOptions options) => go.SendMessage(methodName, options);
    }

    public class Behaviour : Component
    {
        bool on = true;
        public bool enabled
        {
            get => on;
            set { if (on == value) return; on = value; if (this is MonoBehaviour m) Host.EnabledChanged(m); }
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var o = (ScriptableObject)Activator.CreateInstance(type, true);
            Host.Call(o, "Awake", null);
            Host.Call(o, "OnEnable", null);
            return o;
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
