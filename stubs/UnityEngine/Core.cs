// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, Transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Object holds the destroyed flag that null comparison and the bool conversion rest on.
    /// GameObject owns its list of components and registers itself and each attached component with
    /// EngineHost, which activation and waking also go through. Transform keeps the parent and
    /// child links that the component searches and Find walk.
    /// </summary>
    public enum Space { World, Self }

    /// <summary>Base of every engine object; a destroyed object compares equal to null.</summary>
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        internal int instanceId => id;

        internal static bool IsNull(Object o) => (object)o == null || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => id;
        public override string ToString() => name + " (" + GetType().FullName + ")";

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj) => EngineHost.QueueDestroy(obj);

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Cloner.Instantiate(original, position, rotation);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool activeInHierarchyFlag = true;
        /// <summary>Part of a prefab: outside the scene.</summary>
        internal bool isPrefab;

        /// <summary>
        /// Any string can be set here, while Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            EngineHost.sceneObjects.Add(this);
        }

        public GameObject gameObject => this;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy => activeInHierarchyFlag;
        internal bool live => activeInHierarchyFlag && !isPrefab && !destroyed;

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value)
            {
                return;
            }
            activeSelfFlag = value;
            EngineHost.RefreshActive(this);
        }

        public bool CompareTag(string t) => tag == t;

        internal void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            EngineHost.Register(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Awake and OnEnable run now when the object is active in the scene (outside a scene build).</summary>
        public Component AddComponent(Type type)
        {
            // Unity honours [RequireComponent] and [DisallowMultipleComponent] and refuses a
            // second Transform, but this stub checks none of them and attaches whatever type it is
            // given.
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour mb && live)
            {
                EngineHost.Wake(mb);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    return t;
                }
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c) && !c.destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        /// <summary>Self first, then the children depth first; active objects only unless asked.</summary>
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            CollectInChildren(this, includeInactive, found);
            return found.ToArray();
        }

        static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchyFlag)
            {
                return;
            }
            foreach (Component c in go.components)
            {
                if (c is T t && !c.destroyed)
                {
                    found.Add(t);
                }
            }
            foreach (Transform child in go.transform.children)
            {
                CollectInChildren(child.gameObject, includeInactive, found);
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchyFlag)
                {
                    T c = t.gameObject.GetComponent<T>();
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return default;
        }

        /// <summary>Calls the named method on every script of the object; an IEnumerator result runs as a coroutine.</summary>
        public void SendMessage(string methodName)
        {
            bool received = false;
            // The object's active state is not checked here, while Unity sends no message to an
            // inactive object.
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    var m = ScriptType.Of(mb.GetType()).Method(methodName);
                    if (m != null)
                    {
                        received = true;
                        ScriptType.Call(mb, m, null);
                    }
                }
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name + "!");
            }
        }

        /// <summary>An active scene object by name, or by a path "A/B" matched down from any object.</summary>
        public static GameObject Find(string name)
        {
            // Leading and trailing slashes are trimmed, so "/A" still matches an A at any depth,
            // while in Unity a leading slash limits the match to root objects.
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in EngineHost.sceneObjects)
            {
                if (go.live && go.name == parts[0])
                {
                    Transform t = go.transform;
                    for (int i = 1; i < parts.Length && t != null; i++)
                    {
                        t = t.FindChild(parts[i]);
                        if (t != null && !t.gameObject.activeInHierarchyFlag)
                        {
                            t = null;
                        }
                    }
                    if (t != null)
                    {
                        return t.gameObject;
                    }
                }
            }
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public bool CompareTag(string t) => gameObject.CompareTag(t);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled != value)
                {
                    m_Enabled = value;
                    EnabledChanged();
                }
            }
        }

        public bool isActiveAndEnabled => m_Enabled && gameObject.activeInHierarchyFlag;

        internal virtual void EnabledChanged() { }
    }

    /// <summary>World position = parent's world position + local position (the parent's rotation and
    /// scale do not move children); world rotation = parent's rotation × local rotation.</summary>
    public class Transform : Component
    {
        [SerializeField] Vector3 m_LocalPosition;
        [SerializeField] Quaternion m_LocalRotation = Quaternion.identity;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }

        public Vector3 position
        {
            // Unity transforms the local position by the parent's rotation and scale, so a rotated
            // or scaled parent moves its children there but not in this stub.
            get => parentTransform == null ? m_LocalPosition : parentTransform.position + m_LocalPosition;
            set => m_LocalPosition = parentTransform == null ? value : value - parentTransform.position;
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? m_LocalRotation : parentTransform.rotation * m_LocalRotation;
            set => m_LocalRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        /// <summary>
        /// Only the local scale goes in here, while Unity builds this matrix from the whole parent
        /// chain, so a parent's scale and its rotation of a child's offset show up there but not
        /// here.
        /// </summary>
        public Matrix4x4 localToWorldMatrix => Matrix4x4.TRS(position, rotation, m_LocalScale);

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Link(p);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
            }
            if (p != null && p.gameObject.isPrefab && !gameObject.isPrefab)
            {
                EngineHost.MarkPrefab(gameObject);
            }
            EngineHost.RefreshActive(gameObject);
        }

        /// <summary>Changes the parent link only.</summary>
        internal void Link(Transform p)
        {
            parentTransform?.children.Remove(this);
            parentTransform = p;
            p?.children.Add(this);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        internal Transform FindChild(string childName)
        {
            foreach (Transform c in children)
            {
                if (c.gameObject.name == childName)
                {
                    return c;
                }
            }
            return null;
        }

        /// <summary>A direct child by name, active or not, or a path "A/B" down the children.</summary>
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.FindChild(part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);

        public void Translate(Vector3 translation, Space relativeTo) =>
            position += relativeTo == Space.World ? translation : rotation * translation;

        public void Rotate(Vector3 eulers) => m_LocalRotation = m_LocalRotation * Quaternion.Euler(eulers);

        public void Rotate(Vector3 axis, float angle) => m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis);
    }
}
