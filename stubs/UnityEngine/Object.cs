// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour): the members the game's scripts call, run by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool IsDead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            if (IsDead(x) || IsDead(y)) return IsDead(x) && IsDead(y);
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return !IsDead(exists); }

        public override bool Equals(object other) { return other is Object o ? this == o : IsDead(this) && other == null; }

        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        public override string ToString() { return name; }

        public static void Destroy(Object obj) { EngineLoop.Destroy(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // This moves the whole root hierarchy. Unity applies DontDestroyOnLoad only to root
            // objects and warns for a child.
            if (go != null) go.transform.root.gameObject.sceneName = EngineLoop.DontDestroySceneName;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in EngineLoop.SceneObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (type.IsInstanceOfType(c) && c) return c;
            return null;
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)EngineLoop.Clone(original, parent, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T copy = (T)EngineLoop.Clone(original, parent, position);
            ((copy as GameObject)?.transform ?? (copy as Component).transform).rotation = rotation;
            return copy;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal string sceneName;
        internal bool isPrefab;
        bool active = true;

        public Transform transform { get; private set; }
        public string tag { get; set; } = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            sceneName = EngineLoop.NewObjectSceneName();
            transform = (Transform)Attach(new Transform());
            EngineLoop.Register(this);
        }

        public GameObject() : this("New Game Object") { }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            // Only activation is reported. Deactivating sends no OnDisable here, while Unity calls
            // it on the object's enabled scripts.
            if (!was && activeInHierarchy) EngineLoop.Activated(this);
        }

        Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = Attach((Component)Activator.CreateInstance(type, true));
            EngineLoop.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t && c) return t;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
                if (c is T t && c) found.Add(t);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            T[] all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default(T);
        }

        /// <summary>Like Unity's default, only objects active in the hierarchy are searched.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found)
        {
            if (!go.active) return;
            foreach (Component c in go.components)
                if (c is T t && c) found.Add(t);
            foreach (Transform child in go.transform.children) Collect(child.gameObject, found);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineLoop.SceneObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        internal bool awoken, started;

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                // Setting false sends no OnDisable here, unlike Unity.
                if (value && awoken && gameObject.activeInHierarchy) EngineLoop.Send(this, "OnEnable");
            }
        }

        public bool isActiveAndEnabled { get { return isEnabled && gameObject.activeInHierarchy; } }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float resumeAt;
        internal int stepFrame;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = this, routine = routine };
            EngineLoop.Step(co);
            if (!co.done) EngineLoop.coroutines.Add(co);
            return co;
        }
    }

    /// <summary>A frame's yield instruction: resume once that much game time has passed.</summary>
    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// This derives from WaitForSeconds here. In Unity it is a separate CustomYieldInstruction, so
    /// a check for WaitForSeconds also matches it.
    /// </summary>
    public class WaitForSecondsRealtime : WaitForSeconds
    {
        public WaitForSecondsRealtime(float time) : base(time) { }
    }
}
