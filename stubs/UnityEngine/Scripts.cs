// Stand-in for the Unity engine: MonoBehaviour, script messages, coroutines, Time, Debug, attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal ScriptType script;
        internal bool awoken, started, enableSent;

        internal override void EnabledChanged()
        {
            if (awoken && gameObject.live)
            {
                if (enabled)
                {
                    EngineHost.Wake(this);
                }
                else
                {
                    EngineHost.Disable(this);
                }
            }
        }

        /// <summary>Runs the routine up to its first yield now, the rest in later frames.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            c.Step();
            if (!c.done)
            {
                EngineHost.coroutines.Add(c);
            }
            return c;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = ScriptType.Of(GetType()).Method(methodName);
            return m == null ? null : StartCoroutine((IEnumerator)m.Invoke(this, null));
        }

        public static void print(object message) => Debug.Log(message);
    }

    /// <summary>The messages of one script type, looked up once by name (private ones too).</summary>
    internal sealed class ScriptType
    {
        static readonly Dictionary<Type, ScriptType> cache = new Dictionary<Type, ScriptType>();
        static readonly Type[] none = Type.EmptyTypes;
        static readonly Type[] collider = { typeof(Collider) };

        readonly Type type;
        readonly Dictionary<string, MethodInfo> byName = new Dictionary<string, MethodInfo>();
        /// <summary>
        /// Only these messages get a lookup here. FixedUpdate, OnTriggerStay and the collision
        /// messages, which Unity calls, have none.
        /// </summary>
        public readonly MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy,
            OnTriggerEnter, OnTriggerExit, OnMouseDown, OnMouseDrag, OnMouseUp;

        ScriptType(Type type)
        {
            this.type = type;
            Awake = Find("Awake", none);
            OnEnable = Find("OnEnable", none);
            Start = Find("Start", none);
            Update = Find("Update", none);
            LateUpdate = Find("LateUpdate", none);
            OnDisable = Find("OnDisable", none);
            OnDestroy = Find("OnDestroy", none);
            OnTriggerEnter = Find("OnTriggerEnter", collider);
            OnTriggerExit = Find("OnTriggerExit", collider);
            OnMouseDown = Find("OnMouseDown", none);
            OnMouseDrag = Find("OnMouseDrag", none);
            OnMouseUp = Find("OnMouseUp", none);
        }

        public static ScriptType Of(Type type)
        {
            if (!cache.TryGetValue(type, out ScriptType s))
            {
                s = new ScriptType(type);
                cache[type] = s;
            }
            return s;
        }

        /// <summary>A parameterless method by name (for SendMessage and StartCoroutine(string)).</summary>
        public MethodInfo Method(string name)
        {
            if (!byName.TryGetValue(name, out MethodInfo m))
            {
                m = Find(name, none);
                byName[name] = m;
            }
            return m;
        }

        MethodInfo Find(string name, Type[] args)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, flags, null, args, null);
                if (m != null)
                {
                    return m;
                }
            }
            return null;
        }

        /// <summary>Calls a message; an exception is printed and the frame goes on, as in Unity.</summary>
        public static void Call(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            if (m == null)
            {
                return;
            }
            object result;
            try
            {
                result = m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.ToString());
                return;
            }
            if (result is IEnumerator routine)
            {
                mb.StartCoroutine(routine);
            }
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>A running routine: resumes the frame after a yield of null, after the scaled seconds
    /// of a WaitForSeconds, when a yielded Coroutine ends; a yielded IEnumerator runs nested.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        int resumeFrame;
        double resumeTime;
        Coroutine waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Ready => Time.frameCount >= resumeFrame && Time.timeExact + 1e-6 >= resumeTime && (waitFor == null || waitFor.done);

        internal void Step()
        {
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                try
                {
                    if (!top.MoveNext())
                    {
                        stack.Pop();
                        continue;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                    break;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                resumeFrame = Time.frameCount + 1;
                resumeTime = yielded is WaitForSeconds w ? Time.timeExact + w.seconds : 0;
                waitFor = yielded as Coroutine;
                return;
            }
            done = true;
        }
    }

    public static class Time
    {
        /// <summary>
        /// Every frame counts as exactly 1/60 second. In Unity, deltaTime follows the real time
        /// each frame took.
        /// </summary>
        internal const float frameSeconds = 1f / 60f;
        internal static double timeExact, realExact;

        public static float timeScale = 1f;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time => (float)timeExact;
        public static float realtimeSinceStartup => (float)realExact;
        public static int frameCount { get; internal set; }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = frameSeconds;
            deltaTime = frameSeconds * timeScale;
            timeExact += (double)frameSeconds * timeScale;
            // realtimeSinceStartup also moves by this fixed step each frame, rather than by
            // wall-clock time as in Unity.
            realExact += frameSeconds;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            deltaTime = unscaledDeltaTime = 0f;
            timeExact = realExact = 0;
            frameCount = 0;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    /// <summary>Accepted; the stand-in runs scripts in the order they woke.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public DefaultExecutionOrder(int order) { }
    }
}
