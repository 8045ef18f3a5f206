// Stand-in for the Unity engine, which cannot run here: objects, components and the transform
// hierarchy, with only the members the game's scripts and the start call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int lastId;
        [NonSerialized] internal readonly int id = ++lastId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] string ownName;

        public virtual string name { get => ownName; set => ownName = value; }

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => id;

        /// <summary>
        /// Only a GameObject can be destroyed here, so passing a component throws on the cast;
        /// Unity's Destroy also removes a single component.
        /// </summary>
        public static void Destroy(Object obj, float t = 0) => Engine.destroy((GameObject)obj, t);

        public static void DontDestroyOnLoad(Object target)
        {
            Transform root = (target as GameObject)?.transform ?? ((Component)target).transform;
            while (root.parent != null) root = root.parent;
            root.gameObject.kept = true;
        }

        /// <summary>
        /// The cast accepts only a GameObject, so instantiating a component throws here; Unity
        /// clones the component's GameObject and returns the copied component.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)(Object)Engine.clone((GameObject)(Object)original, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)(Object)Engine.clone((GameObject)(Object)original, position, rotation);
        }
    }

    public sealed class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        [NonSerialized] public Transform transform;
        [NonSerialized] internal List<Component> components = new List<Component>();
        [NonSerialized] internal bool active = true, kept;

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            bool rect = types.Any(t => t == typeof(RectTransform) || typeof(UI.Graphic).IsAssignableFrom(t));
            transform = (Transform)attach(rect ? typeof(RectTransform) : typeof(Transform));
            Engine.objects.Add(this);
            foreach (Type t in types.Where(t => t != typeof(RectTransform))) AddComponent(t);
        }

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only the flag changes here; Unity also calls OnEnable or OnDisable on the object's
        /// scripts.
        /// </summary>
        public void SetActive(bool value) => active = value;

        internal Component attach(Type type)
        {
            var component = (Component)System.Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        // Scripts added while the game runs wake at once; those of a scene being built wake after it.
        internal Component AddComponent(Type type)
        {
            Component component = attach(type);
            if (!Engine.building) Engine.send(component, "Awake");
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T found) return found;
            return default;
        }

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        /// <summary>
        /// Only the object's own name is compared here; Unity also accepts a hierarchy path with
        /// '/' separators.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

        public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray();
    }

    public class Component : Object
    {
        [NonSerialized] public GameObject gameObject;

        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;

        public void StartCoroutine(IEnumerator routine) => Engine.startCoroutine(this, routine);

        public void Invoke(string methodName, float time) => Engine.invoke(this, methodName, time);

        public static void print(object message) => Debug.Log(message);
    }

    /// <summary>
    /// Position, rotation about z (the game is 2D) and scale, local to the parent.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        float angle;
        [NonSerialized] Transform parentTransform;
        [NonSerialized] internal List<Transform> children = new List<Transform>();

        public Transform parent => parentTransform;

        float worldAngle => (parentTransform?.worldAngle ?? 0) + angle;

        internal Vector3 lossyScale => parentTransform == null ? localScale : mul(parentTransform.lossyScale, localScale);

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.position + rotate(mul(parentTransform.lossyScale, localPosition), parentTransform.worldAngle);
            set => localPosition = parentTransform == null ? value : div(rotate(value - parentTransform.position, -parentTransform.worldAngle), parentTransform.lossyScale);
        }

        public Quaternion rotation
        {
            get => new Quaternion { angle = worldAngle };
            set => angle = value.angle - (parentTransform?.worldAngle ?? 0);
        }

        public Vector3 eulerAngles => rotation.eulerAngles;
        public Vector3 up => rotate(new Vector3(0, 1, 0), worldAngle);
        public Vector3 right => rotate(new Vector3(1, 0, 0), worldAngle);

        /// <summary>
        /// Keeps the world position, rotation and scale.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            localScale = newParent == null ? scale : div(scale, newParent.lossyScale);
            position = pos;
            rotation = rot;
        }

        /// <summary>
        /// Only direct children are matched by name here; Unity also accepts a path such as "a/b".
        /// </summary>
        public Transform Find(string childName) => children.FirstOrDefault(c => c.name == childName);

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        /// <summary>
        /// Only the z angle is applied; Unity's Rotate turns about all three axes in local space.
        /// </summary>
        public void Rotate(Vector3 eulers) => angle += eulers.z;

        public void RotateAround(Vector3 point, Vector3 axis, float degrees)
        {
            degrees *= axis.z;
            position = point + rotate(position - point, degrees);
            angle += degrees;
        }

        static Vector3 rotate(Vector3 v, float degrees)
        {
            double r = degrees * Math.PI / 180;
            float c = (float)Math.Cos(r), s = (float)Math.Sin(r);
            return new Vector3(v.x * c - v.y * s, v.x * s + v.y * c, v.z);
        }

        static Vector3 mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        static Vector3 div(Vector3 a, Vector3 b) => new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
    }

    /// <summary>
    /// A UI element's rectangle; stretched along its parent's width when anchorMax.x is past 0.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta, anchoredPosition, offsetMax, anchorMax;

        public Rect rect => new Rect(0, 0, anchorMax.x > 0 && parent is RectTransform p ? p.rect.width * anchorMax.x + offsetMax.x : sizeDelta.x, sizeDelta.y);
    }
}
