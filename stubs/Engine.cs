// Stand-in for the Unity editor's player loop: the host's part, which Unity does for a scene.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> added = new List<Component>(); // since the last frame
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static int _frameCount;

        // One frame: Awake of all that was added since the last one, then their Start, then Update, then due coroutines
        public static void Frame(float deltaTime)
        {
            _frameCount++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;

            Component[] starting = added.ToArray();
            added.Clear();
            foreach (Component component in starting) if (component) Call(component, "Awake");
            foreach (Component component in starting) if (component && (component as Behaviour)?.enabled != false) Call(component, "Start");

            foreach (GameObject gameObject in objects.ToArray())
            {
                if (!gameObject) continue;
                foreach (Behaviour behaviour in gameObject.components.OfType<Behaviour>().ToArray())
                {
                    if (behaviour && behaviour.enabled) Call(behaviour, "Update");
                }
            }

            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (!coroutine.done && coroutine.owner && _frameCount >= coroutine.wakeFrame && Time.time >= coroutine.wakeTime) Step(coroutine);
            }
            coroutines.RemoveAll(coroutine => coroutine.done || !coroutine.owner);
            objects.RemoveAll(gameObject => !gameObject);
        }

        // Loading a scene: every object goes but those kept with DontDestroyOnLoad
        public static void LoadScene()
        {
            foreach (GameObject gameObject in objects.ToArray())
            {
                if (gameObject.transform.parent == null && !gameObject.keptOnLoad) Object.Destroy(gameObject);
            }
            objects.RemoveAll(gameObject => !gameObject);
        }

        // A new play session: no objects, time at zero, no keys held, no sound played
        public static void Reset()
        {
            objects.Clear();
            added.Clear();
            coroutines.Clear();
            _frameCount = 0;
            Time.time = Time.deltaTime = 0;
            Input.heldKeys.Clear();
            Input.axes.Clear();
            FMODUnity.RuntimeManager.Reset();
        }

        // Sets serialized fields as the scene does: by their names, private ones and those of base classes too
        public static void Set(object target, params (string name, object value)[] fields)
        {
            foreach ((string name, object value) in fields)
            {
                Type type = target.GetType();
                FieldInfo field = null;
                for (; field == null && type != null; type = type.BaseType)
                {
                    field = type.GetField(name, Members) ?? type.GetField($"<{name}>k__BackingField", Members);
                }
                (field ?? throw new MissingFieldException(target.GetType().Name, name)).SetValue(target, value);
            }
        }

        // Calls a magic method by its name, of any access, declared on the component's class or a base class
        internal static void Call(Component target, string methodName, object value = null)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(methodName, Members);
                if (method == null) continue;
                method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { value });
                return;
            }
        }

        internal static void Step(Coroutine coroutine)
        {
            if (!coroutine.routine.MoveNext())
            {
                coroutine.done = true;
                return;
            }
            coroutine.wakeFrame = _frameCount + 1; // null: the next frame
            coroutine.wakeTime = Time.time + ((coroutine.routine.Current as WaitForSeconds)?.seconds ?? 0f);
        }
    }
}
