// Stand-in for the Unity engine (not Unity itself): objects, components, transforms and the
// attributes that the game's scripts use, run by EngineHost instead of the engine's player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static void Destroy(Object obj)
        {
            if (obj != null)
            {
                EngineHost.m_PendingDestroy.Add(obj);
            }
        }

        /// <summary>
        /// Only a GameObject is removed here, so a component passed to Destroy or DestroyImmediate
        /// stays attached, where Unity removes it from its object.
        /// </summary>
        public static void DestroyImmediate(Object obj)
        {
            if (obj is GameObject go)
            {
                go.DestroyNow();
            }
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            go.transform.root.gameObject.m_KeepOnLoad = true;
        }

        /// <summary>
        /// Copies a GameObject with its children and components; fields of the copies that point at
        /// objects of the original point at their copies.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            bool building = EngineHost.m_Building;
            EngineHost.m_Building = true;
            GameObject copy = source.CloneInto(map, null);
            EngineHost.m_Building = building;
            foreach (var pair in map.ToList())
            {
                if (pair.Value is Component component)
                {
                    for (Type t = component.GetType(); t != typeof(Object); t = t.BaseType)
                    {
                        foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            object value = field.GetValue(component);
                            if (value is Object obj && map.TryGetValue(obj, out Object mapped))
                            {
                                field.SetValue(component, mapped);
                            }
                            else if (value is Events.UnityEventBase unityEvent)
                            {
                                field.SetValue(component, unityEvent.Copy());
                            }
                        }
                    }
                }
            }
            copy.name = source.name + "(Clone)";
            copy.AwakeIfActive();
            return (T)map[original];
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_Active = true;
        internal bool m_Destroyed;
        internal bool m_KeepOnLoad;
        public Transform transform { get; private set; }

        /// <summary>
        /// Of the given types only RectTransform is used, to pick the transform, where Unity adds
        /// each listed component to the new object.
        /// </summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(transform);
            EngineHost.m_Objects.Add(this);
        }

        public bool activeSelf
        {
            get { return m_Active; }
        }

        public bool activeInHierarchy
        {
            get { return m_Active && !m_Destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>
        /// No OnEnable or OnDisable is sent here, unlike Unity, which sends them when the object's
        /// activity changes.
        /// </summary>
        public void SetActive(bool value)
        {
            m_Active = value;
            AwakeIfActive();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            AwakeIfActive();
            return component;
        }

        public T GetComponent<T>()
        {
            return m_Components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInParent<T>()
        {
            return transform.GetComponentInParent<T>();
        }

        void Attach(Component component)
        {
            component.gameObject = this;
            m_Components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                EngineHost.m_Behaviours.Add(behaviour);
            }
        }

        internal void AwakeIfActive()
        {
            if (!activeInHierarchy || EngineHost.m_Building)
            {
                return;
            }
            foreach (var behaviour in m_Components.OfType<MonoBehaviour>().ToList())
            {
                if (!behaviour.m_Awoken)
                {
                    behaviour.m_Awoken = true;
                    behaviour.Call("Awake");
                }
            }
            foreach (Transform child in transform.m_Children.ToList())
            {
                child.gameObject.AwakeIfActive();
            }
        }

        internal GameObject CloneInto(Dictionary<Object, Object> map, Transform parent)
        {
            var copy = new GameObject(name, transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.m_Active = m_Active;
            map[this] = copy;
            foreach (Component component in m_Components)
            {
                Component clone = component == transform ? copy.transform : component.Clone();
                if (component == transform)
                {
                    transform.CopyTo(copy.transform);
                }
                else
                {
                    copy.Attach(clone);
                }
                map[component] = clone;
            }
            copy.transform.SetParent(parent, false);
            foreach (Transform child in transform.m_Children)
            {
                child.gameObject.CloneInto(map, copy.transform);
            }
            return copy;
        }

        /// <summary>
        /// No OnDestroy is sent to the destroyed behaviours, unlike Unity.
        /// </summary>
        internal void DestroyNow()
        {
            MarkDestroyed();
            transform.SetParent(null, false);
        }

        void MarkDestroyed()
        {
            m_Destroyed = true;
            EngineHost.m_Objects.Remove(this);
            EngineHost.m_Behaviours.RemoveAll(b => b.gameObject == this);
            foreach (Transform child in transform.m_Children)
            {
                child.gameObject.MarkDestroyed();
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        internal Component Clone()
        {
            // Every field is copied as it stands, private and unserialized ones included, and
            // lists or arrays are shared with the original, where Unity copies only serialized
            // fields.
            var copy = (Component)MemberwiseClone();
            copy.OnCloned();
            return copy;
        }

        internal virtual void OnCloned()
        {
        }
    }

    public class MonoBehaviour : Component
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        internal bool m_Awoken;
        internal bool m_Started;

        internal override void OnCloned()
        {
            m_Awoken = false;
            m_Started = false;
        }

        /// <summary>
        /// Calls the engine message of that name, public or not, as the engine does.
        /// </summary>
        internal object Call(string method)
        {
            MethodInfo info;
            var key = (GetType(), method);
            if (!s_Methods.TryGetValue(key, out info))
            {
                for (Type t = GetType(); info == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    info = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                s_Methods[key] = info;
            }
            return info?.Invoke(this, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine((IEnumerator)Call(methodName));
        }

        /// <summary>
        /// The coroutine starts even on an inactive object, where Unity logs an error and does not
        /// start it.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { m_Owner = this, m_Routine = routine };
            coroutine.Step();
            return coroutine;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> m_Children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);

        /// <summary>
        /// Only parent positions are added, and parent rotation and localScale are ignored, where
        /// Unity applies them.
        /// </summary>
        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public Transform root
        {
            get { return parent == null ? this : parent.root; }
        }

        public int childCount
        {
            get { return m_Children.Count; }
        }

        /// <summary>
        /// worldPositionStays is ignored and localPosition is kept, so the world position moves
        /// with the new parent, where Unity by default adjusts localPosition to keep it.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            parent?.m_Children.Remove(this);
            parent = newParent;
            newParent?.m_Children.Add(this);
            gameObject.AwakeIfActive();
        }

        public Transform FindChild(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                current = current?.m_Children.FirstOrDefault(c => c.gameObject.name == part);
            }
            return current;
        }

        public IEnumerator GetEnumerator()
        {
            return m_Children.ToList().GetEnumerator();
        }

        internal virtual void CopyTo(Transform other)
        {
            other.localPosition = localPosition;
            other.localScale = localScale;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        internal override void CopyTo(Transform other)
        {
            base.CopyTo(other);
            ((RectTransform)other).sizeDelta = sizeDelta;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Routine;
        internal double m_ResumeAt;
        internal long m_ResumeFrame;

        /// <summary>
        /// Runs the routine to its next yield; WaitForSeconds waits game time, anything else a frame.
        /// </summary>
        internal void Step()
        {
            EngineHost.m_Coroutines.Remove(this);
            if (m_Routine != null && m_Routine.MoveNext())
            {
                // A yielded Coroutine waits one frame here, where Unity waits until that routine
                // finishes.
                var wait = m_Routine.Current as WaitForSeconds;
                m_ResumeAt = EngineHost.m_Time + (wait == null ? 0 : wait.m_Seconds - 1e-6);
                m_ResumeFrame = EngineHost.m_Frame + 1;
                EngineHost.m_Coroutines.Add(this);
            }
        }
    }

    public class WaitForSeconds
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public static class Time
    {
        /// <summary>
        /// This is always exactly FrameTime, 1/60 of a second, where Unity gives the measured
        /// length of the last frame.
        /// </summary>
        public static float deltaTime
        {
            get { return EngineHost.FrameTime; }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            EngineHost.Write(message?.ToString());
        }

        public static void LogError(object message)
        {
            EngineHost.Write("Error: " + message);
        }
    }

    public class HideInInspector : Attribute
    {
    }

    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type)
        {
        }
    }

    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }
}
