// Stands in for the Unity engine: Object (with Unity's null semantics), GameObject, Component, Transform, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    /// <summary>
    /// Base of every engine object. A destroyed object compares equal to null and reads as false.
    /// </summary>
    public class Object
    {
        internal bool destroyed;
        private string mName = "";

        public virtual string name
        {
            get { return mName; }
            set { mName = value; }
        }

        public HideFlags hideFlags { get; set; }

        internal static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn)
                return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
                return false;
            return this == (Object)other;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        /// <summary>Destroys the object at the end of the current frame (or after t seconds).</summary>
        public static void Destroy(Object obj, float t)
        {
            PlayerLoop.QueueDestroy(obj, t);
        }

        public static void Destroy(Object obj)
        {
            PlayerLoop.QueueDestroy(obj, 0f);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored in this stub, whereas Unity refuses to destroy an asset
        /// unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            PlayerLoop.DestroyNow(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            PlayerLoop.DestroyNow(obj);
        }

        /// <summary>There is no scene loading here, so every object already survives.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in PlayerLoop.Objects)
            {
                if (!go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    return go;
                Component c = go.GetComponent(type);
                if (c != null)
                    return c;
            }
            return null;
        }

        /// <summary>A shallow copy; a GameObject is copied with a copy of each of its components.</summary>
        public static Object Instantiate(Object original)
        {
            if (IsNull(original))
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject;
            if (go == null)
            {
                // A component passed here is cloned alone: its copy still points at the original
                // GameObject without being added to it. Unity instead clones the component's whole
                // GameObject and returns the matching component of the copy.
                Object copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            // Only this GameObject is copied here. Its children are not cloned, and the clone gets
            // a fresh Transform instead of the original's position and rotation. Unity copies the
            // whole hierarchy with its transforms.
            GameObject clone = new GameObject(go.name + "(Clone)");
            foreach (Component c in go.components)
            {
                if (c is Transform)
                    continue;
                Component cc = (Component)c.MemberwiseClone();
                MonoBehaviour mb = cc as MonoBehaviour;
                if (mb != null)
                {
                    mb.coroutines = new List<Coroutine>();
                    mb.awoken = mb.started = false;
                }
                clone.Attach(cc);
            }
            return clone;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool mActiveSelf = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Attach(new Transform());
            PlayerLoop.Objects.Add(this);
            foreach (Type t in components)
                AddComponent(t);
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return mActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!mActiveSelf || destroyed)
                    return false;
                Transform p = transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        /// <summary>
        /// tag starts null in this stub and takes any string, whereas Unity starts it as "Untagged"
        /// and throws for a tag that is not defined.
        /// </summary>
        public string tag { get; set; }

        /// <summary>Turns the object on or off: behaviours get Awake/OnEnable or OnDisable as in Unity.</summary>
        public void SetActive(bool value)
        {
            if (mActiveSelf == value)
                return;
            bool was = activeInHierarchy;
            mActiveSelf = value;
            if (was != activeInHierarchy)
                PlayerLoop.ActiveChanged(this, !was);
        }

        public Component AddComponent(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            Attach(c);
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            PlayerLoop.Added(c);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (!c.destroyed && c is T)
                    return (T)(object)c;
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components)
                if (!c.destroyed && c is T)
                    list.Add((T)(object)c);
            return list.ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            return components.FindAll(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
        }

        /// <summary>Calls the named method (public or not) on every behaviour of this object.</summary>
        public void SendMessage(string methodName, object value)
        {
            // A name that no behaviour answers is silently skipped here, whereas Unity's
            // SendMessage logs an error by default.
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour && !c.destroyed)
                    PlayerLoop.Send((MonoBehaviour)c, methodName, value);
        }

        /// <summary>The first active object of that name.</summary>
        public static GameObject Find(string name)
        {
            // Only whole names match here; Unity also accepts a path with slashes.
            foreach (GameObject go in PlayerLoop.Objects)
                if (go.name == name && go.activeInHierarchy)
                    return go;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject
        {
            get { return go; }
        }

        public Transform transform
        {
            get { return go.transform; }
        }

        public override string name
        {
            get { return go != null ? go.name : base.name; }
            set
            {
                if (go != null)
                    go.name = value;
                else
                    base.name = value;
            }
        }

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return go.GetComponents<T>();
        }
    }

    public class Transform : Component
    {
        private Transform mParent;
        internal readonly List<Transform> children = new List<Transform>();

        /// <summary>
        /// position and rotation are plain stored values here, so moving a parent does not move its
        /// children as it does in Unity.
        /// </summary>
        public Vector3 position { get; set; }

        public Quaternion rotation { get; set; } = Quaternion.identity;

        public Transform parent
        {
            get { return mParent; }
            set { SetParent(value); }
        }

        public void SetParent(Transform value)
        {
            bool was = gameObject.activeInHierarchy;
            if (mParent != null)
                mParent.children.Remove(this);
            mParent = value;
            if (value != null)
                value.children.Add(this);
            if (was != gameObject.activeInHierarchy)
                PlayerLoop.ActiveChanged(gameObject, !was);
        }
    }

    public class Behaviour : Component
    {
        private bool mEnabled = true;

        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value)
                    return;
                mEnabled = value;
                PlayerLoop.EnabledChanged(this, value);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return mEnabled && go != null && go.activeInHierarchy; }
        }
    }

    /// <summary>
    /// A script: PlayerLoop finds its messages (Awake, Start, Update...) by name, public or private,
    /// inherited ones included, and runs its coroutines.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal List<Coroutine> coroutines = new List<Coroutine>();
        internal bool awoken, started;

        /// <summary>Runs the routine now up to its first yield, then once a frame as its yields allow.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // This stub also starts a coroutine on an inactive GameObject, where Unity logs an
            // error and does not start it.
            if (routine == null)
                throw new NullReferenceException("routine is null");
            Coroutine c = new Coroutine(this, routine);
            coroutines.Add(c);
            PlayerLoop.Step(c);
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.Finish();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.Holds(routine))
                    c.Finish();
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
                c.Finish();
        }
    }
}
