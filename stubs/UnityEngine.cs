// Stand-in for the Unity engine: the types that src/ calls, and Engine, the host side that loads a scene and runs its frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class SerializeField : Attribute { }

    public class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent) { }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public float magnitude => MathF.Sqrt(x * x + y * y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        /// <summary>
        /// A zero-length vector gives NaN components here, whereas Unity's normalized returns
        /// Vector3.zero for magnitudes below 1e-5.
        /// </summary>
        public Vector3 normalized => this * (1 / magnitude);
        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color Lerp(Color a, Color b, float t)
        {
            t = Math.Clamp(t, 0, 1);
            return new Color(a.r * (1 - t) + b.r * t, a.g * (1 - t) + b.g * t, a.b * (1 - t) + b.b * t, a.a * (1 - t) + b.a * t);
        }
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys;
        public Color Evaluate(float time)
        {
            if (time <= colorKeys[0].time) return colorKeys[0].color;
            for (var i = 1; i < colorKeys.Length; i++)
            {
                var from = colorKeys[i - 1];
                if (time <= colorKeys[i].time) return Color.Lerp(from.color, colorKeys[i].color, (time - from.time) / (colorKeys[i].time - from.time));
            }
            return colorKeys[^1].color;
        }
    }

    public static class Mathf
    {
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Abs(float f) => Math.Abs(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static float Pow(float f, float p) => MathF.Pow(f, p);
        public static bool Approximately(float a, float b) => Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float fixedTime { get; internal set; }
    }

    public class WaitForSeconds
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) => Seconds = seconds;
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    public class Object
    {
        internal bool Destroyed;
        public virtual string name { get; set; }
        public static bool operator ==(Object a, Object b) => a is null || a.Destroyed ? b is null || b.Destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object exists) => exists != null;
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Instantiate(original, parent);
        /// <summary>
        /// Only whole GameObjects can be destroyed here, while Unity's Destroy also takes a single
        /// component. In both, the removal waits until the frame's end.
        /// </summary>
        public static void Destroy(GameObject obj) => Engine.Destroying.Add(obj);
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.Components).OfType<T>().ToArray();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        public Material() { }
        public Material(Material source) => _colors = new Dictionary<string, Color>(source._colors);
        public void SetColor(string name, Color value) => _colors[name] = value;
        public Color GetColor(string name) => _colors.GetValueOrDefault(name);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool InScene;
        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            if (inScene) Engine.Add(this);
        }
        internal Component Attach(Component component)
        {
            component.gameObject = this;
            Components.Add(component);
            return component;
        }
        public T AddComponent<T>() where T : Component, new()
        {
            var component = Attach(new T());
            foreach (var field in Engine.Serialized(typeof(T)).Where(f => f.GetValue(component) == null))
            {
                if (field.FieldType.IsArray) field.SetValue(component, Array.CreateInstance(field.FieldType.GetElementType(), 0));
                else if (typeof(IList).IsAssignableFrom(field.FieldType)) field.SetValue(component, Activator.CreateInstance(field.FieldType));
            }
            Engine.Wake(this);
            return (T)component;
        }
        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();
        /// <summary>
        /// Deactivating only marks the tree's behaviours disabled and sends no OnDisable, which
        /// Unity calls on each enabled behaviour that goes inactive. Reactivating sends OnEnable
        /// through Engine.Wake, as Unity does.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value) Engine.Wake(this);
            else Engine.Tree(this).SelectMany(o => o.Components).OfType<MonoBehaviour>().ToList().ForEach(c => c.Enabled = false);
        }
        /// <summary>
        /// Unity also calls a receiver that takes no parameter, and by default it logs an error
        /// when no component has the method. Here the value goes in as the argument, and a missing
        /// method is passed over silently.
        /// </summary>
        public void SendMessage(string methodName, object value)
        {
            foreach (var component in Components.OfType<MonoBehaviour>().ToList()) Engine.Send(component, methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() =>
            Engine.Tree(gameObject).Where(o => o.activeInHierarchy).SelectMany(o => o.Components).OfType<T>().ToArray();
    }

    public class Transform : Component
    {
        public Vector3 localPosition, localScale = Vector3.one;
        private Transform _parent;
        internal readonly List<Transform> Children = new List<Transform>();
        /// <summary>
        /// Setting the parent keeps localPosition as it is, so the world position shifts. Unity's
        /// parent setter keeps the world position and recomputes the local one.
        /// </summary>
        public Transform parent
        {
            get => _parent;
            set
            {
                _parent?.Children.Remove(this);
                _parent = value;
                value?.Children.Add(this);
            }
        }
        /// <summary>
        /// World position is only the sum of the parents' local positions, whereas Unity also
        /// applies each parent's rotation and scale.
        /// </summary>
        public Vector3 position
        {
            get => _parent ? _parent.position + localPosition : localPosition;
            set => localPosition = _parent ? value - _parent.position : value;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool Awoken, Enabled, Started;
        public void StartCoroutine(IEnumerator routine) => Engine.Run(this, routine);
    }

    public class Camera : Component
    {
        public Color backgroundColor;
    }

    public class Canvas : Component { }

    public class MeshRenderer : Component
    {
        public Material sharedMaterial;
        private Material _own;
        public Material material
        {
            get
            {
                if (_own != sharedMaterial) sharedMaterial = _own = new Material(sharedMaterial);
                return _own;
            }
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 position { get => transform.position; set => transform.position = value; }
        /// <summary>
        /// Moves at once, whereas Unity's MovePosition takes effect in the next physics update.
        /// </summary>
        public void MovePosition(Vector3 position) => this.position = position;
    }

    public static class Engine
    {
        internal static List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<GameObject> Destroying = new List<GameObject>();
        private static List<(MonoBehaviour Owner, IEnumerator Routine, float At, int Frame)> _routines = new();
        private static bool _loading;
        private static int _frame;

        public static void Begin()
        {
            Objects.ToList().ForEach(Kill);
            Destroying.Clear();
            _routines = new();
            _loading = true;
            Time.fixedTime = 0;
        }

        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            // fixedTime here is the sum of every frame's delta, and Step sends no FixedUpdate. In
            // Unity, fixedTime advances in steps of Time.fixedDeltaTime as FixedUpdate runs.
            Time.fixedTime += deltaTime;
            _frame++;
            if (_loading)
            {
                _loading = false;
                Objects.ToList().ForEach(Wake);
            }
            var live = Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.Components).OfType<MonoBehaviour>().ToList();
            foreach (var component in live.Where(c => !c.Started).ToList())
            {
                component.Started = true;
                if (Send(component, "Start") is IEnumerator routine) Run(component, routine);
            }
            foreach (var component in live.Where(c => c.gameObject.activeInHierarchy)) Send(component, "Update");
            foreach (var routine in _routines.ToList())
            {
                if (!routine.Owner) _routines.Remove(routine);
                else if (routine.Frame < _frame && Time.fixedTime >= routine.At)
                {
                    _routines.Remove(routine);
                    Run(routine.Owner, routine.Routine);
                }
            }
            var doomed = Destroying.Where(o => !o.Destroyed).SelectMany(Tree).Distinct().ToList();
            Destroying.Clear();
            foreach (var component in doomed.SelectMany(o => o.Components).OfType<MonoBehaviour>().Where(c => c.Awoken)) Send(component, "OnDestroy");
            doomed.ForEach(Kill);
            doomed.ForEach(o => o.transform.parent = null);
        }

        public static T Set<T>(this T target, string field, object value) where T : Object
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
            return target;
        }

        public static GameObject Prefab(GameObject root)
        {
            foreach (var o in Tree(root))
            {
                o.InScene = false;
                Objects.Remove(o);
            }
            return root;
        }

        internal static void Add(GameObject o)
        {
            o.InScene = true;
            Objects.Add(o);
        }

        private static void Kill(GameObject o)
        {
            o.Destroyed = true;
            o.InScene = false;
            Objects.Remove(o);
            o.Components.ForEach(c => c.Destroyed = true);
        }

        internal static IEnumerable<GameObject> Tree(GameObject root) =>
            root.transform.Children.ToList().SelectMany(child => Tree(child.gameObject)).Prepend(root);

        internal static void Wake(GameObject root)
        {
            foreach (var o in Tree(root).ToList())
            {
                foreach (var component in o.Components.OfType<MonoBehaviour>().ToList())
                {
                    if (_loading || !o.InScene || !o.activeInHierarchy) break;
                    if (!component.Awoken)
                    {
                        component.Awoken = true;
                        Send(component, "Awake");
                    }
                    if (!component.Enabled && o.activeInHierarchy)
                    {
                        component.Enabled = true;
                        Send(component, "OnEnable");
                    }
                }
            }
        }

        internal static object Send(MonoBehaviour component, string message, params object[] args)
        {
            try
            {
                return component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, args);
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException);
                return null;
            }
        }

        internal static void Run(MonoBehaviour owner, IEnumerator routine)
        {
            try
            {
                if (!routine.MoveNext()) return;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                return;
            }
            _routines.Add((owner, routine, Time.fixedTime + (routine.Current is WaitForSeconds wait ? wait.Seconds : 0), _frame));
        }

        internal static IEnumerable<FieldInfo> Serialized(Type type)
        {
            for (var t = type; t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField))) yield return field;
                }
            }
        }

        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var copies = new Dictionary<object, object>();
            var root = Clone(original as GameObject ?? (original as Component).gameObject, copies);
            foreach (var (source, copy) in copies.Where(pair => pair.Key is Component).ToList())
            {
                foreach (var field in Serialized(source.GetType())) field.SetValue(copy, Copy(field.GetValue(source), copies));
            }
            root.transform.parent = parent;
            Tree(root).ToList().ForEach(Add);
            Wake(root);
            return (T)copies[original];
        }

        private static GameObject Clone(GameObject original, Dictionary<object, object> copies)
        {
            // The copy keeps the original's name, whereas Unity adds "(Clone)" to the name of the
            // root object it instantiates.
            var o = new GameObject(original.name, false) { activeSelf = original.activeSelf };
            copies[original] = o;
            copies[original.transform] = o.transform;
            foreach (var component in original.Components.Skip(1)) copies[component] = o.Attach((Component)Activator.CreateInstance(component.GetType()));
            foreach (var child in original.transform.Children) Clone(child.gameObject, copies).transform.parent = o.transform;
            return o;
        }

        private static object Copy(object value, Dictionary<object, object> copies)
        {
            if (value is Object reference) return copies.GetValueOrDefault(reference, reference);
            var type = value?.GetType();
            if (value is IList list)
            {
                var items = list.Cast<object>().Select(item => Copy(item, copies)).ToArray();
                var copy = value is Array ? Array.CreateInstance(type.GetElementType(), items.Length) : (IList)Activator.CreateInstance(type);
                for (var i = 0; i < items.Length; i++)
                {
                    if (copy is Array) copy[i] = items[i];
                    else copy.Add(items[i]);
                }
                return copy;
            }
            if (type == null || type.IsPrimitive || type.IsEnum || type == typeof(string) || (type.Attributes & TypeAttributes.Serializable) == 0) return value;
            var clone = RuntimeHelpers.GetUninitializedObject(type);
            foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) field.SetValue(clone, Copy(field.GetValue(value), copies));
            return clone;
        }
    }
}

namespace UnityEngine.UI
{
    public class MaskableGraphic : MonoBehaviour { }
}

namespace UnityEngine.Serialization
{
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}
