// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, RectTransform): components on game objects, a transform hierarchy,
// Instantiate as a deep copy of a hierarchy, Destroy and DontDestroyOnLoad. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objName;

        public virtual string name { get { return objName; } set { objName = value; } }

        // A destroyed object compares equal to null, as in the engine.
        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object o) { return o is Object u ? this == u : o == null && destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        public static Object Instantiate(Object original) { return Clone(original, null); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Instantiate<Object>(original, position, rotation);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            Object copy = Clone(original, null);
            Transform t = copy is GameObject g ? g.transform : (copy as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return (T)copy;
        }

        static Object Clone(Object original, Transform parent)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject root = original as GameObject ?? (original as Component)?.gameObject;
            if (root == null) return (Object)original.MemberwiseClone();
            GameObject copy = root.CloneHierarchy();
            if (original is GameObject) return copy;
            int index = root.components.IndexOf((Component)original);
            return copy.components[index];
        }

        /// <summary>
        /// Destroys at once and the object compares equal to null right after the call, while Unity
        /// defers the destruction to the end of the current frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            if (obj is GameObject g) g.DestroyHierarchy();
            else if (obj is Component c) { c.gameObject.components.Remove(c); c.destroyed = true; }
            else obj.destroyed = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>(false).FirstOrDefault(); }

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            return Engine.objects.Where(g => !g.destroyed && (includeInactive || g.activeInHierarchy))
                .SelectMany(g => g.components).OfType<T>().ToArray();
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.gameObject;
            // Marks the root of the hierarchy, while Unity applies DontDestroyOnLoad only to root
            // objects or components on them and warns for a child.
            if (g != null) g.transform.root.gameObject.keepOnLoad = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool keepOnLoad;
        internal bool isAsset;
        internal bool awoken;
        public Transform transform { get; private set; }
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            isAsset = Engine.buildingAsset > 0;
            awoken = Engine.buildingScene == 0 && !isAsset;
            if (!isAsset) Engine.objects.Add(this);
        }

        public GameObject gameObject { get { return this; } }

        /// <summary>The first active object with this name.</summary>
        public static GameObject Find(string name)
        {
            // Compares the whole name, while Unity reads a name containing a slash as a path down
            // the hierarchy.
            return Engine.objects.FirstOrDefault(g => !g.destroyed && g.name == name && g.activeInHierarchy);
        }
        public bool activeSelf { get { return activeSelfValue; } }
        public bool activeInHierarchy
        {
            get { return activeSelfValue && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(UI.Graphic).IsAssignableFrom(type) && !(transform is RectTransform)) UseRectTransform();
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (Engine.buildingScene == 0 && !isAsset && awoken && activeInHierarchy) Engine.Awake(c);
            return c;
        }

        void UseRectTransform()
        {
            RectTransform r = new RectTransform();
            Transform old = transform;
            r.CopyFrom(old);
            if (old.parent != null) { old.parent.children[old.parent.children.IndexOf(old)] = r; r.parent = old.parent; }
            foreach (Transform c in old.children) { c.parent = r; r.children.Add(c); }
            components[components.IndexOf(old)] = r;
            r.gameObject = this;
            transform = r;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>()
        {
            foreach (GameObject g in transform.SelfAndDescendants())
            {
                // The object itself is searched even when it is inactive, while Unity returns only
                // components found on active objects.
                if (g != this && !g.activeInHierarchy) continue;
                T c = g.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SetActive(bool value)
        {
            activeSelfValue = value;
            if (value && !isAsset && activeInHierarchy && Engine.buildingScene == 0) Engine.AwakeHierarchy(this);
        }

        // Calls the named method on every behaviour of this object that has one, as the engine does.
        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in components.ToArray())
            {
                if (!(c is MonoBehaviour) || c.destroyed) continue;
                MethodInfo m = Engine.FindMethod(c.GetType(), methodName);
                // A missing receiver is skipped silently, while Unity's default for SendMessage
                // logs an error when no behaviour has the method. Messages here also reach an
                // inactive object, which Unity does not send to.
                if (m == null) continue;
                m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
            }
        }

        internal GameObject CloneHierarchy()
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            Engine.buildingScene++;
            GameObject copy;
            try
            {
                copy = CopyTree(this, null, map, pairs);
                foreach (var p in pairs) Engine.CopyFields(p.Key, p.Value, map);
            }
            finally { Engine.buildingScene--; }
            if (Engine.buildingScene == 0 && copy.activeInHierarchy) Engine.AwakeHierarchy(copy);
            return copy;
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            // The copy keeps the source's name, while Unity's Instantiate appends "(Clone)" to it.
            GameObject g = new GameObject(src.name);
            g.tag = src.tag;
            g.activeSelfValue = src.activeSelfValue;
            if (src.transform is RectTransform) g.UseRectTransform();
            map[src] = g;
            foreach (Component c in src.components)
            {
                if (c is Transform) { map[c] = g.transform; g.transform.CopyFrom(src.transform); continue; }
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                g.Attach(n);
                map[c] = n;
                pairs.Add(new KeyValuePair<Component, Component>(c, n));
            }
            if (parent != null) g.transform.AttachTo(parent);
            foreach (Transform child in src.transform.children.ToArray()) CopyTree(child.gameObject, g.transform, map, pairs);
            return g;
        }

        internal void DestroyHierarchy()
        {
            foreach (GameObject g in transform.SelfAndDescendants().ToList())
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
                Engine.objects.Remove(g);
            }
            if (transform.parent != null) transform.parent.children.Remove(transform);
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } internal set { go = value; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
        public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }

        // Gives a copy its own engine-side state after Instantiate copied the fields.
        internal virtual void AfterCopy() { }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        public bool isActiveAndEnabled { get { return enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started, awoken;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.Start(this, routine); }
        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName);
            return Engine.Start(this, (IEnumerator)m.Invoke(this, null));
        }
        public static void print(object message) { Console.WriteLine(message); }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; internal set; }
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform root { get { return parent == null ? this : parent.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        internal void CopyFrom(Transform t)
        {
            localPosition = t.localPosition; localRotation = t.localRotation; localScale = t.localScale;
        }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return gameObject;
            foreach (Transform c in children.ToArray())
                foreach (GameObject g in c.SelfAndDescendants()) yield return g;
        }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.TransformPoint(localPosition); }
            set { localPosition = parent == null ? value : parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = localRotation * Vector3.Scale(localScale, p) + localPosition;
            return parent == null ? v : parent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = parent == null ? p : parent.InverseTransformPoint(p);
            v = Quaternion.Inverse(localRotation) * (v - localPosition);
            return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
        }

        internal void AttachTo(Transform p)
        {
            if (parent != null) parent.children.Remove(this);
            parent = p;
            if (p != null) p.children.Add(this);
        }

        // Keeps the world position and rotation, as the engine's default does.
        public void SetParent(Transform p)
        {
            // Only position and rotation are kept, while Unity's SetParent also changes the local
            // scale to keep the world scale.
            Vector3 pos = position;
            Quaternion rot = rotation;
            AttachTo(p);
            position = pos;
            rotation = rot;
        }

        // Moves in the object's own space: a turned object moves the way it faces.
        public void Translate(Vector3 translation) { position = position + rotation * translation; }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }
}
