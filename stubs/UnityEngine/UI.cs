// Stand-in for the Unity engine's UI, events and event system (not Unity itself): the UI objects
// hold their state; the host plays the player's clicks and drags on them. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase Copy();
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> m_Listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            m_Listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (var call in m_Listeners.ToArray())
            {
                call();
            }
        }

        internal override UnityEventBase Copy()
        {
            return new UnityEvent { m_Listeners = new List<UnityAction>(m_Listeners) };
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            m_Listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (var call in m_Listeners.ToArray())
            {
                call(arg0);
            }
        }

        internal override UnityEventBase Copy()
        {
            return new UnityEvent<T0> { m_Listeners = new List<UnityAction<T0>>(m_Listeners) };
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        public static EventSystem current { get; internal set; }

        /// <summary>
        /// Set by the host to the object that it clicks, before the click's listeners run.
        /// </summary>
        public GameObject currentSelectedGameObject { get; set; }
    }

    public class PointerEventData
    {
    }

    public interface IEventSystemHandler
    {
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
        public bool interactable = true;
    }

    public class ToggleGroup : MonoBehaviour
    {
        internal readonly List<Toggle> m_Toggles = new List<Toggle>();
    }

    /// <summary>
    /// Setting isOn raises onValueChanged when it changes; in a group, turning one on first turns
    /// the others off.
    /// </summary>
    public class Toggle : MonoBehaviour
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        ToggleGroup m_Group;
        bool m_IsOn;

        public ToggleGroup group
        {
            get { return m_Group; }
            // Unlike Unity, whose Toggle.group setter takes the toggle out of its old group and
            // accepts null, this stub only adds the toggle to the new group's list. It keeps the
            // toggle in any old group and throws on null.
            set
            {
                m_Group = value;
                value.m_Toggles.Add(this);
            }
        }

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                m_IsOn = value;
                if (value && m_Group != null)
                {
                    foreach (Toggle other in m_Group.m_Toggles)
                    {
                        if (other != this)
                        {
                            other.isOn = false;
                        }
                    }
                }
                onValueChanged.Invoke(value);
            }
        }
    }

    public class GridLayoutGroup : MonoBehaviour
    {
        /// <summary>
        /// This defaults to zero here, whereas Unity's GridLayoutGroup starts with a cell size of
        /// 100 by 100.
        /// </summary>
        public Vector2 cellSize;
    }

    /// <summary>
    /// A normalized position moves the content across its size less the view's size.
    /// </summary>
    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
        public bool horizontal = true;
        public bool inertia = true;
        public Vector2 velocity;

        public float horizontalNormalizedPosition
        {
            get { return Range(0) <= 0 ? 0 : -content.localPosition.x / Range(0); }
            set { content.localPosition.x = -value * Range(0); }
        }

        public float verticalNormalizedPosition
        {
            get { return Range(1) <= 0 ? 0 : 1 - content.localPosition.y / Range(1); }
            set { content.localPosition.y = (1 - value) * Range(1); }
        }

        float Range(int axis)
        {
            Vector2 view = (transform as RectTransform)?.sizeDelta ?? Vector2.zero;
            return axis == 0 ? content.sizeDelta.x - view.x : content.sizeDelta.y - view.y;
        }
    }
}
