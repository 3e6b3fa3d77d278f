// Stand-in for the Unity engine: UnityEvent, the UI components (Text, Image, Button, Toggle, RectTransform) and EventSystems.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Listeners stand in for the editor's persistent calls: a clone's event calls the clone's
    /// objects where the original's listener targeted objects of the cloned hierarchy.</summary>
    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase Remapped(Func<object, object> remap);

        /// <summary>The delegate rebound to remapped targets: a method's own object, or a lambda's captured objects.</summary>
        internal static T Remap<T>(T listener, Func<object, object> remap) where T : Delegate
        {
            object target = listener.Target;
            if (target == null)
            {
                return listener;
            }
            object mapped = remap(target);
            if (mapped == target && target.GetType().IsDefined(typeof(System.Runtime.CompilerServices.CompilerGeneratedAttribute), false))
            {
                mapped = Cloner.RemapClosure(target, remap);
            }
            return mapped == target ? listener : (T)Delegate.CreateDelegate(typeof(T), mapped, listener.Method);
        }
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }

        internal override UnityEventBase Remapped(Func<object, object> remap)
        {
            var copy = new UnityEvent();
            listeners.ForEach(l => copy.listeners.Add(Remap(l, remap)));
            return copy;
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray())
            {
                call(arg0);
            }
        }

        internal override UnityEventBase Remapped(Func<object, object> remap)
        {
            var copy = new UnityEvent<T0>();
            listeners.ForEach(l => copy.listeners.Add(Remap(l, remap)));
            return copy;
        }
    }
}

namespace UnityEngine
{
    /// <summary>A component here (not a Transform): the layout values only.</summary>
    public class RectTransform : Component
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public float fillAmount = 1f;
    }

    public class Selectable : Behaviour
    {
        /// <summary>
        /// A plain field in this stub; in Unity interactable is a property whose setter also
        /// deselects the object when it turns off and updates its visual state.
        /// </summary>
        public bool interactable = true;
    }

    /// <summary>The host presses it: pointer down, pointer up, then onClick if interactable.</summary>
    public class Button : Selectable
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        [SerializeField] bool m_IsOn;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        /// <summary>A new value invokes onValueChanged.</summary>
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                // Only the event runs in this stub; Unity's Toggle also notifies its toggle group
                // and plays its graphic transition when the value changes.
                if (m_IsOn != value)
                {
                    m_IsOn = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public static EventSystem current { get; set; }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system argument is dropped in this stub; Unity's BaseEventData keeps it and
        /// reads the current input module and selected object through it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public interface IEventSystemHandler { }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}
