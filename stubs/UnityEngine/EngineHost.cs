// Stand-in for the Unity engine: the player loop the host drives (scenes, prefabs, frames, input, output).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.AI;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class EngineHost
    {
        // Every scene object (all depths, creation order) and the parts the frame visits.
        internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> scripts = new List<MonoBehaviour>();
        internal static readonly List<Collider> colliders = new List<Collider>();
        internal static readonly List<NavMeshAgent> agents = new List<NavMeshAgent>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(Animator animator, string function, double due)> animationEvents =
            new List<(Animator, string, double)>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static int pendingScene = -1;
        static bool building;
        static GameObject mousePressed;
        static readonly string defaultDataPath =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TowerDefence");
        static string dataPath = defaultDataPath;

        // Input, set by the host before a frame.
        public static Vector3 mousePosition;
        public static bool mouseHeld;
        public static List<Touch> touches = new List<Touch>();
        public static HashSet<string> keysHeld = new HashSet<string>();
        public static float scroll;

        // Output.
        public static List<string> soundLog = new List<string>();

        public static int activeScene { get; private set; } = -1;

        /// <summary>Application.persistentDataPath; the folder is made when read.</summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            // Unity's Application.persistentDataPath is read-only and its folder is chosen by the
            // platform, while here the host can point it anywhere; by default it is a TowerDefence
            // folder under the user's local application data.
            set => dataPath = value;
        }

        public static void RegisterScene(int index, Action build) => scenes[index] = build;

        /// <summary>Destroys every scene object, runs the scene's builder, then wakes the new scene.</summary>
        public static void LoadScene(int index)
        {
            if (!scenes.TryGetValue(index, out Action build))
            {
                throw new ArgumentException("No scene registered with index " + index);
            }
            pendingScene = -1;
            ClearScene();
            activeScene = index;
            building = true;
            try
            {
                build();
            }
            finally
            {
                building = false;
            }
            foreach (GameObject go in sceneObjects.ToArray())
            {
                if (go.transform.parent == null)
                {
                    WakeTree(go);
                }
            }
        }

        /// <summary>The object and its hierarchy become a prefab: outside the scene.</summary>
        public static void MarkPrefab(GameObject root)
        {
            foreach (GameObject go in Tree(root))
            {
                go.isPrefab = true;
            }
            sceneObjects.RemoveAll(go => go.isPrefab);
        }

        /// <summary>Every scene object not destroyed, active or not, all depths.</summary>
        public static IEnumerable<GameObject> SceneObjects() => sceneObjects.FindAll(go => !go.destroyed);

        public static void Run(float seconds)
        {
            // Unity frames vary in length, but here every frame is a fixed 1/60 s, so Run(0.5f)
            // gives ceil(30 - 0.001) = 30 frames, Run(0.01f) gives ceil(0.599) = 1, and Run(0f)
            // still runs one frame through the Math.Max floor.
            int frames = Math.Max(1, (int)Math.Ceiling(seconds * 60f - 1e-3f));
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        /// <summary>One frame of 1/60 s.</summary>
        public static void Frame()
        {
            Time.Advance();
            Input.BeginFrame();
            Physics.UpdateTriggers();
            MouseMessages();
            MonoBehaviour[] frameScripts = scripts.ToArray();
            foreach (MonoBehaviour mb in frameScripts)
            {
                if (!mb.started && Runs(mb))
                {
                    mb.started = true;
                    ScriptType.Call(mb, mb.script.Start, null);
                }
            }
            foreach (MonoBehaviour mb in frameScripts)
            {
                if (mb.started && Runs(mb))
                {
                    ScriptType.Call(mb, mb.script.Update, null);
                }
            }
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && c.owner.gameObject.live && !c.owner.destroyed && c.Ready)
                {
                    c.Step();
                }
            }
            coroutines.RemoveAll(c => c.done);
            foreach (NavMeshAgent agent in agents.ToArray())
            {
                if (!agent.destroyed && agent.gameObject.live)
                {
                    agent.Move();
                }
            }
            foreach (MonoBehaviour mb in frameScripts)
            {
                if (mb.started && Runs(mb))
                {
                    ScriptType.Call(mb, mb.script.LateUpdate, null);
                }
            }
            // Animation events fire here after LateUpdate, whereas Unity fires them during its
            // internal animation update, which runs after Update and coroutines but before
            // LateUpdate, so scripts here see them one LateUpdate later.
            FireAnimationEvents();
            FlushDestroys();
            if (pendingScene >= 0)
            {
                LoadScene(pendingScene);
            }
        }

        /// <summary>Forgets everything but persistentDataPath, and reads the PlayerPrefs kept there.</summary>
        public static void Reset()
        {
            ClearScene();
            scenes.Clear();
            sceneObjects.Clear();
            scripts.Clear();
            colliders.Clear();
            agents.Clear();
            pendingScene = -1;
            activeScene = -1;
            building = false;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Load();
            Random.Reseed();
            mousePosition = Vector3.zero;
            mouseHeld = false;
            touches.Clear();
            keysHeld.Clear();
            scroll = 0f;
            soundLog.Clear();
            EventSystem.current = null;
            Application.targetFrameRate = -1;
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }

        static void ClearScene()
        {
            foreach (GameObject go in sceneObjects)
            {
                if (go.transform.parent == null)
                {
                    QueueDestroy(go);
                }
            }
            FlushDestroys();
            coroutines.Clear();
            animationEvents.Clear();
            Physics.Forget();
            mousePressed = null;
        }

        static bool Runs(MonoBehaviour mb) => mb.enabled && !mb.destroyed && mb.gameObject.live;

        internal static void Register(Component c)
        {
            switch (c)
            {
                case MonoBehaviour mb:
                    mb.script = ScriptType.Of(mb.GetType());
                    break;
                case Collider collider:
                    colliders.Add(collider);
                    break;
                case NavMeshAgent agent:
                    agents.Add(agent);
                    break;
            }
        }

        /// <summary>Awake the first time, then OnEnable if enabled; only for active scene objects outside a scene build.</summary>
        internal static void Wake(MonoBehaviour mb)
        {
            if (building || mb.destroyed || !mb.gameObject.live)
            {
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                scripts.Add(mb);
                ScriptType.Call(mb, mb.script.Awake, null);
            }
            if (mb.enabled && !mb.enableSent && !mb.destroyed && mb.gameObject.live)
            {
                mb.enableSent = true;
                ScriptType.Call(mb, mb.script.OnEnable, null);
            }
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (mb.enableSent)
            {
                mb.enableSent = false;
                ScriptType.Call(mb, mb.script.OnDisable, null);
            }
        }

        internal static void WakeTree(GameObject go)
        {
            if (!go.live || building)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Wake(mb);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                WakeTree(child.gameObject);
            }
        }

        /// <summary>Sets activeInHierarchy down the tree without messages (a new clone).</summary>
        internal static void SetActiveFlags(GameObject go)
        {
            Transform p = go.transform.parent;
            go.activeInHierarchyFlag = go.activeSelfFlag && (p == null || p.gameObject.activeInHierarchyFlag);
            foreach (Transform child in go.transform.children)
            {
                SetActiveFlags(child.gameObject);
            }
        }

        /// <summary>After SetActive or SetParent: OnEnable/OnDisable where activeInHierarchy changed;
        /// deactivation stops the object's coroutines.</summary>
        internal static void RefreshActive(GameObject go)
        {
            Transform p = go.transform.parent;
            bool active = go.activeSelfFlag && (p == null || p.gameObject.activeInHierarchyFlag);
            if (active == go.activeInHierarchyFlag)
            {
                return;
            }
            go.activeInHierarchyFlag = active;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    if (active)
                    {
                        Wake(mb);
                    }
                    else
                    {
                        Disable(mb);
                        coroutines.ForEach(r => r.done |= r.owner == mb);
                    }
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                RefreshActive(child.gameObject);
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!Object.IsNull(obj))
            {
                pendingDestroy.Add(obj);
            }
        }

        /// <summary>End of frame: OnDisable then OnDestroy down each destroyed hierarchy, then it is gone.</summary>
        static void FlushDestroys()
        {
            if (pendingDestroy.Count == 0)
            {
                return;
            }
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object obj in batch)
                {
                    if (Object.IsNull(obj) || obj is Transform)
                    {
                        continue;
                    }
                    if (obj is GameObject go)
                    {
                        DestroyTree(go);
                    }
                    else if (obj is Component c)
                    {
                        if (c is MonoBehaviour mb)
                        {
                            Disable(mb);
                            ScriptType.Call(mb, mb.awoken ? mb.script.OnDestroy : null, null);
                        }
                        c.destroyed = true;
                        c.gameObject.components.Remove(c);
                    }
                    else
                    {
                        obj.destroyed = true;
                    }
                }
            }
            sceneObjects.RemoveAll(go => go.destroyed);
            scripts.RemoveAll(mb => mb.destroyed);
            colliders.RemoveAll(c => c.destroyed);
            agents.RemoveAll(a => a.destroyed);
            coroutines.RemoveAll(c => c.done || c.owner.destroyed);
        }

        static void DestroyTree(GameObject root)
        {
            List<GameObject> tree = Tree(root);
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb)
                    {
                        Disable(mb);
                    }
                }
            }
            foreach (GameObject go in tree)
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
                    {
                        ScriptType.Call(mb, mb.script.OnDestroy, null);
                    }
                }
            }
            root.transform.Link(null);
            foreach (GameObject go in tree)
            {
                go.destroyed = true;
                go.components.ForEach(c => c.destroyed = true);
            }
        }

        static List<GameObject> Tree(GameObject root)
        {
            var tree = new List<GameObject> { root };
            for (int i = 0; i < tree.Count; i++)
            {
                tree[i].transform.children.ForEach(t => tree.Add(t.gameObject));
            }
            return tree;
        }

        /// <summary>A press sends OnMouseDown to the object under the mouse, OnMouseDrag while held, OnMouseUp on release.</summary>
        static void MouseMessages()
        {
            if (Input.GetMouseButtonDown(0))
            {
                mousePressed = null;
                Camera cam = Camera.main;
                if (cam != null && Physics.Raycast(cam.ScreenPointToRay(mousePosition), out RaycastHit hit))
                {
                    mousePressed = hit.collider.gameObject;
                    SendToScripts(mousePressed, s => s.OnMouseDown, null);
                }
            }
            else if (mousePressed != null && Input.GetMouseButton(0))
            {
                SendToScripts(mousePressed, s => s.OnMouseDrag, null);
            }
            else if (mousePressed != null && Input.GetMouseButtonUp(0))
            {
                SendToScripts(mousePressed, s => s.OnMouseUp, null);
                mousePressed = null;
            }
        }

        /// <summary>An engine event to every awake script of the object (disabled ones too, as Unity's physics events).</summary>
        internal static void SendToScripts(GameObject go, Func<ScriptType, MethodInfo> message, object[] args)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
                {
                    ScriptType.Call(mb, message(mb.script), args);
                }
            }
        }

        static void FireAnimationEvents()
        {
            for (int i = 0; i < animationEvents.Count;)
            {
                (Animator animator, string function, double due) = animationEvents[i];
                if (due > Time.timeExact + 1e-6)
                {
                    i++;
                    continue;
                }
                animationEvents.RemoveAt(i);
                if (animator != null && animator.isActiveAndEnabled && animator.gameObject.live)
                {
                    animator.gameObject.SendMessage(function);
                }
            }
        }
    }
}
