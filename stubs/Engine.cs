// Stand-in for the game engine (namespace UnityEngine and its sub-namespaces): a plain object
// model of GameObjects, components and transforms, enough for the plug-in to build its prefabs
// and for the game stand-in to play them. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string objectName = "";
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b) { return ReferenceEquals(a, b) || (!a && !b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !this; }
        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>
        /// Only a GameObject can be copied: any other original becomes null before CloneTree,
        /// whereas Unity also instantiates a component by copying its whole GameObject and
        /// returning the copied component.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)(Object)CloneTree((original as GameObject), new Dictionary<Object, Object>());
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Instantiate(original);
            GameObject go = copy as GameObject;
            go.transform.position = position;
            go.transform.rotation = rotation;
            return copy;
        }

        /// <summary>
        /// Destruction happens at once here; Unity's Destroy waits until the end of the current
        /// frame, so the object still works for the rest of that frame.
        /// </summary>
        public static void Destroy(Object obj) { DestroyImmediate(obj); }

        public static void DestroyImmediate(Object obj)
        {
            if (!obj) return;
            obj.destroyed = true;
            if (obj is Component c) c.gameObject.components.Remove(c);
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyImmediate(child.gameObject);
                if (go.transform.parent) go.transform.parent.children.Remove(go.transform);
                foreach (Component comp in go.components) comp.destroyed = true;
            }
        }

        // Deep copy of a GameObject and its children. References that point inside the copied tree
        // point at the copies afterwards; references to anything outside stay shared.
        internal static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map)
        {
            GameObject root = CopyObjects(original, map);
            foreach (Object copy in map.Values.ToList())
            {
                if (copy is Component) Remap(copy, map);
            }
            root.transform.parentTransform = null;
            return root;
        }

        private static GameObject CopyObjects(GameObject original, Dictionary<Object, Object> map)
        {
            // The copy keeps the original's name, while Unity names an instantiated object after
            // the original with "(Clone)" appended.
            GameObject go = new GameObject(original.name, false) { tag = original.tag };
            map[original] = go;
            foreach (Component c in original.components)
            {
                // MemberwiseClone copies every field, non-serialized ones included, and no Awake
                // runs on the copy; Unity copies only serialized fields and calls Awake on the new
                // components.
                Component copy = (Component)c.MemberwiseClone();
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            go.transform = (Transform)map[original.transform];
            foreach (Transform child in original.transform.children) CopyObjects(child.gameObject, map);
            return go;
        }

        private static void Remap(object target, Dictionary<Object, Object> map)
        {
            for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.Name == "gameObjectRef" || f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType == typeof(string)) continue;
                    f.SetValue(target, RemapValue(f.GetValue(target), map));
                }
            }
        }

        private static object RemapValue(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o)
            {
                return map.TryGetValue(o, out Object copy) ? copy : value;
            }
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(RemapValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(RemapValue(item, map));
                return copy;
            }
            if (value != null && value.GetType().IsValueType && value.GetType().Assembly == typeof(Object).Assembly)
            {
                Remap(value, map);
            }
            return value;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public string tag = "Untagged";

        public Transform transform { get; internal set; }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool withTransform)
        {
            this.name = name;
            if (withTransform) transform = AddComponent<Transform>();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            MethodInfo awake = type.GetMethod("Awake", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // Only Awake is called, and only for MonoBehaviours; Unity also calls OnEnable on an
            // enabled component added to an active object.
            if (c is MonoBehaviour && awake != null) awake.Invoke(c, null);
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>()
        {
            return components.OfType<T>().Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>())).ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject gameObjectRef;

        public GameObject gameObject { get { return gameObjectRef; } internal set { gameObjectRef = value; } }

        public Transform transform { get { return gameObject.transform; } }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }

        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }

        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour { }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// The instance is made with new alone, so no Awake or OnEnable runs, unlike Unity's
        /// CreateInstance.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() { return new T(); }
    }

    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                if (parentTransform) parentTransform.children.Remove(this);
                parentTransform = value;
                if (value) value.children.Add(this);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Vector3 position
        {
            // Parent scale is ignored: the world position is the parent's position plus the
            // rotated local position, where Unity also multiplies the local position by the
            // parents' scale.
            get { return parentTransform ? parentTransform.position + parentTransform.rotation * localPosition : localPosition; }
            set { localPosition = parentTransform ? Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position) : value; }
        }

        public Quaternion rotation
        {
            get { return parentTransform ? parentTransform.rotation * localRotation : localRotation; }
            set { localRotation = parentTransform ? Quaternion.Inverse(parentTransform.rotation) * value : value; }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }

        public void Translate(Vector3 translation) { position += rotation * translation; }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 down { get { return new Vector3(0, -1, 0); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
        public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return a * d; }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

        public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
        public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
        public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }

        public static float Angle(Vector3 from, Vector3 to)
        {
            float d = Dot(from.normalized, to.normalized);
            return (float)(Math.Acos(Math.Max(-1f, Math.Min(1f, d))) * 180.0 / Math.PI);
        }

        public override string ToString() { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00})", x, y, z); }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 n = axis.normalized;
            double half = angle * Math.PI / 360.0;
            float s = (float)Math.Sin(half);
            return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(half));
        }

        // The rotation that turns +z onto forward, keeping +y as near up as it can.
        public static Quaternion LookRotation(Vector3 forward)
        {
            Vector3 f = forward.normalized;
            Vector3 flat = new Vector3(f.x, 0, f.z);
            Quaternion yaw = flat.magnitude > 1e-5f ? AngleAxis((float)(Math.Atan2(f.x, f.z) * 180.0 / Math.PI), Vector3.up) : identity;
            float pitch = (float)(Math.Atan2(-f.y, flat.magnitude) * 180.0 / Math.PI);
            return yaw * AngleAxis(pitch, new Vector3(1, 0, 0));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 u = new Vector3(q.x, q.y, q.z);
            Vector3 t = 2f * Vector3.Cross(u, v);
            return v + q.w * t + Vector3.Cross(u, t);
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f); } }
    }

    public class AnimationCurve
    {
        /// <summary>
        /// All four arguments are ignored and the curve has no keys, while Unity's EaseInOut
        /// returns a curve with a key at each end.
        /// </summary>
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) { return new AnimationCurve(); }
    }

    public struct LayerMask
    {
        public int value;
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 1/60 s and read-only here; Unity's default is 0.02 s and the value can be set.
        /// </summary>
        public static float fixedDeltaTime { get { return 1f / 60f; } }
    }

    public class Material : Object { }

    public class Sprite : Object { }

    public class Renderer : Component { }

    public class SkinnedMeshRenderer : Renderer { }

    public class SphereCollider : Component
    {
        public float radius = 0.5f;
    }

    public class CapsuleCollider : Component
    {
        public float radius = 0.5f;
        public float height = 2f;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    // The model's animator: it plays one state at a time over the duration it was given, and its
    // float parameters follow that state's curves (see Content).
    public class Animator : Behaviour
    {
        internal string stateName = "";
        internal float stateTime;
        internal float stateDuration = 1f;

        /// <summary>
        /// The caller gives the state's length here; in Unity the second argument of Play is a
        /// layer index and a state's length comes from its animation clip.
        /// </summary>
        public void Play(string stateName, float duration)
        {
            this.stateName = stateName;
            stateTime = 0f;
            stateDuration = duration;
        }

        public float GetFloat(string name) { return RoR2.Content.AnimatorCurve(stateName, name, stateTime / stateDuration); }

        internal void Advance(float deltaTime) { stateTime += deltaTime; }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        // Each asset is built once; paths are case-insensitive. An unknown path gives null.
        public static T Load<T>(string path) where T : Object
        {
            string key = path.ToLowerInvariant();
            if (!loaded.TryGetValue(key, out Object asset))
            {
                asset = RoR2.Content.Build(path);
                loaded[key] = asset;
            }
            return asset as T;
        }

        internal static void UnloadAll() { loaded.Clear(); }
    }
}

namespace UnityEngine.Networking
{
    public class NetworkIdentity : Component { }

    // The one local player hosts the game, so the server is always active.
    public static class NetworkServer
    {
        public static bool active { get { return true; } }
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>
    /// Empty here; Unity's Assert class has methods such as IsTrue and AreEqual.
    /// </summary>
    public static class Assert { }
}

namespace UnityEngine.AI
{
    public class NavMesh { }
}
