// Stand-in for Unity's UnityEngine: not the engine, only the members that the scripts call, doing their
// plain work. Engine.cs runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;
        internal bool keptOnLoad;

        // As in Unity, a destroyed object tests false
        public static implicit operator bool(Object obj) => obj != null && !obj.destroyed;

        public static void Destroy(Object obj)
        {
            // The object tests false at once here, where Unity delays the destruction until the
            // end of the current frame.
            obj.destroyed = true;
            if (obj is not GameObject gameObject) return;
            foreach (Component part in gameObject.components) part.destroyed = true;
            foreach (Transform child in gameObject.transform.children.ToArray()) Destroy(child.gameObject);
            gameObject.transform.parent = null;
        }

        public static void DontDestroyOnLoad(Object target) => target.keptOnLoad = true;
    }

    public class GameObject : Object
    {
        public int layer;
        public Transform transform { get; }
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            Engine.added.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

        public T GetComponentInParent<T>() where T : class =>
            GetComponent<T>() ?? transform.parent?.gameObject.GetComponentInParent<T>();

        public T GetComponentInChildren<T>() where T : class => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() where T : class =>
            components.OfType<T>().Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>())).ToArray();

        // Calls the method of that name, of any access, on each behaviour of this object
        public void SendMessage(string methodName, object value = null)
        {
            // A name that no behaviour declares does nothing here, where Unity's default logs an
            // error for a message with no receiver.
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray()) Engine.Call(behaviour, methodName, value);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
        public T GetComponentInParent<T>() where T : class => gameObject.GetComponentInParent<T>();
        public T GetComponentInChildren<T>() where T : class => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() where T : class => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        // Runs the routine to its first yield at once, the rest in the frames to come
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(coroutine);
            Engine.Step(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine) => routine.done = true;
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float wakeTime;
        internal int wakeFrame;
        internal bool done;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    // A position and a facing; a child keeps its offset to its parent. No scale, and no tilt.
    public class Transform : Component
    {
        private Transform _parent;
        private Vector3 _localPosition;
        private Vector3 _forward = Vector3.forward;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get => _parent;
            set
            { // Keeps its place in the world, as Unity's parent setter does
                Vector3 worldPosition = position;
                _parent?.children.Remove(this);
                _parent = value;
                _parent?.children.Add(this);
                position = worldPosition;
            }
        }

        public Vector3 position
        {
            get => _parent == null ? _localPosition : _parent.position + _localPosition;
            set => _localPosition = _parent == null ? value : value - _parent.position;
        }

        public Vector3 forward
        {
            get => _forward;
            set => _forward = value.normalized;
        }

        // Turns about the up axis by eulers.y degrees (clockwise seen from above); with no tilt, World and Self agree
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            double angle = eulers.y * Math.PI / 180;
            float cos = (float)Math.Cos(angle), sin = (float)Math.Sin(angle);
            forward = new Vector3(_forward.x * cos + _forward.z * sin, _forward.y, _forward.z * cos - _forward.x * sin);
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Any enabled camera counts here, where Unity takes the first enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => Engine.objects.Select(obj => obj.GetComponent<Camera>()).FirstOrDefault(camera => camera && camera.enabled);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    // Keeps what it is told; it plays no clip, so the host fires a clip's events with SendMessage
    public class Animator : Behaviour
    {
        public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        public readonly Dictionary<int, string> statePlayed = new Dictionary<int, string>();

        public void SetBool(string name, bool value) => bools[name] = value;
        public void SetLayerWeight(int layerIndex, float weight) => layerWeights[layerIndex] = weight;
        /// <summary>
        /// normalizedTime is ignored; Unity would start the state at that point of its clip.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) => statePlayed[layer] = stateName;
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : default;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        // The angle in degrees between two directions
        public static float Angle(Vector3 from, Vector3 to)
        {
            // A zero vector gives NaN here, where Unity returns 0.
            float cos = (from.x * to.x + from.y * to.y + from.z * to.z) / (from.magnitude * to.magnitude);
            return (float)(Math.Acos(Math.Clamp(cos, -1f, 1f)) * 180 / Math.PI);
        }

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Color
    {
        public float r, g, b, a;
        public static Color green => new Color { g = 1, a = 1 };
        public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
    }

    // Prints what it draws
    public static class Gizmos
    {
        public static Color color;
        public static void DrawWireSphere(Vector3 center, float radius) => Console.WriteLine($"Gizmo: {color} wire sphere at {center}, radius {radius}");
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Random
    {
        private static readonly System.Random Generator = new System.Random();
        /// <summary>
        /// NextDouble never reaches 1, so maxInclusive itself is never returned, unlike Unity's
        /// inclusive float range.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)Generator.NextDouble() * (maxInclusive - minInclusive);
        public static int Range(int minInclusive, int maxExclusive) => Generator.Next(minInclusive, maxExclusive);
    }

    // The host sets which keys are held and where the axes stand
    public static class Input
    {
        public static readonly HashSet<KeyCode> heldKeys = new HashSet<KeyCode>();
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetKey(KeyCode key) => heldKeys.Contains(key);
        /// <summary>
        /// An axis that was never set reads 0 here, where Unity throws for an axis name it does not
        /// know.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0f;
    }

    public enum KeyCode { E, Q }

    public enum Space { World }

    public class SerializeField : Attribute { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }
}
