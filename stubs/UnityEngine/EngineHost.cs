// Stand-in for the Unity engine's player loop (not Unity itself): holds the scenes as builders,
// runs frames at a fixed step and hands the player's keys and touches to Input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class EngineHost
    {
        public const float FrameTime = 1f / 60f;
        public static readonly List<string> Log = new List<string>();
        public static TextWriter Echo;

        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        internal static List<GameObject> m_Objects = new List<GameObject>();
        internal static List<MonoBehaviour> m_Behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> m_Coroutines = new List<Coroutine>();
        internal static List<Object> m_PendingDestroy = new List<Object>();
        internal static double m_Time;
        internal static long m_Frame;
        internal static bool m_Building;
        internal static string m_DataPath;
        internal static string m_LevelToLoad;
        internal static bool m_QuitPending;
        internal static KeyCode? m_KeyUp;
        internal static Touch[] m_Touches = new Touch[0];
        static KeyCode? s_NextKeyUp;
        static Touch[] s_NextTouches;

        public static bool QuitRequested { get; private set; }

        public static IEnumerable<GameObject> Objects
        {
            get { return m_Objects.ToList(); }
        }

        public static void RegisterScene(string name, Action builder)
        {
            s_Scenes[name] = builder;
        }

        /// <summary>
        /// Starts the program afresh: no objects, PlayerPrefs read from dataPath, the stand-ins'
        /// static state cleared, then the first scene built.
        /// </summary>
        public static void Start(string dataPath, string firstScene)
        {
            Directory.CreateDirectory(dataPath);
            m_DataPath = dataPath;
            m_Objects.Clear();
            m_Behaviours.Clear();
            m_Coroutines.Clear();
            m_PendingDestroy.Clear();
            m_Time = 0;
            m_Frame = 0;
            m_KeyUp = s_NextKeyUp = null;
            m_Touches = new Touch[0];
            s_NextTouches = null;
            QuitRequested = m_QuitPending = false;
            m_LevelToLoad = null;
            Log.Clear();
            // The screen starts at a fixed 800 by 1280 until SetScreen changes it, where Unity
            // reports the size of the real screen or window.
            Screen.width = 800;
            Screen.height = 1280;
            EventSystems.EventSystem.current = new EventSystems.EventSystem();
            PlayerPrefs.Load();
            ResetStandIns();
            LoadScene(firstScene);
        }

        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        public static void ReleaseKey(KeyCode key)
        {
            s_NextKeyUp = key;
        }

        public static void SetTouches(params Touch[] touches)
        {
            s_NextTouches = touches;
        }

        public static void RunSeconds(float seconds)
        {
            RunFrames((int)Math.Round(seconds / FrameTime));
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count && !QuitRequested; i++)
            {
                Frame();
            }
        }

        /// <summary>
        /// The end of the program: OnApplicationQuit on every behaviour.
        /// </summary>
        public static void Quit()
        {
            if (QuitRequested)
            {
                return;
            }
            QuitRequested = true;
            foreach (var behaviour in Alive())
            {
                behaviour.Call("OnApplicationQuit");
            }
        }

        static void Frame()
        {
            m_Frame++;
            // Each frame moves the clock on by exactly FrameTime, so game time follows the frame
            // count and not real time as it does in Unity.
            m_Time += FrameTime;
            m_KeyUp = s_NextKeyUp;
            m_Touches = s_NextTouches ?? new Touch[0];
            s_NextKeyUp = null;
            s_NextTouches = null;

            foreach (var behaviour in Alive().Where(b => !b.m_Started))
            {
                behaviour.m_Started = true;
                if (behaviour.Call("Start") is System.Collections.IEnumerator routine)
                {
                    behaviour.StartCoroutine(routine);
                }
            }
            foreach (var behaviour in Alive())
            {
                behaviour.Call("Update");
            }
            foreach (var coroutine in m_Coroutines.ToList())
            {
                if (!coroutine.m_Owner.gameObject.activeInHierarchy)
                {
                    m_Coroutines.Remove(coroutine);
                }
                else if (m_Frame >= coroutine.m_ResumeFrame && m_Time >= coroutine.m_ResumeAt)
                {
                    coroutine.Step();
                }
            }
            foreach (var behaviour in Alive())
            {
                behaviour.Call("LateUpdate");
            }

            foreach (var obj in m_PendingDestroy.ToList())
            {
                Object.DestroyImmediate(obj);
            }
            m_PendingDestroy.Clear();
            if (m_LevelToLoad != null)
            {
                string level = m_LevelToLoad;
                m_LevelToLoad = null;
                foreach (var go in m_Objects.Where(o => o.transform.parent == null && !o.m_KeepOnLoad).ToList())
                {
                    go.DestroyNow();
                }
                LoadScene(level);
            }
            if (m_QuitPending)
            {
                Quit();
            }
        }

        /// <summary>
        /// The behaviours that run, in the order they were made.
        /// </summary>
        static IEnumerable<MonoBehaviour> Alive()
        {
            return m_Behaviours.ToList().Where(b => b.gameObject.activeInHierarchy && b.m_Awoken);
        }

        static void LoadScene(string name)
        {
            Action builder;
            if (!s_Scenes.TryGetValue(name, out builder))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            m_Building = true;
            builder();
            m_Building = false;
            foreach (var go in m_Objects.Where(o => o.transform.parent == null).ToList())
            {
                go.AwakeIfActive();
            }
        }

        static void ResetStandIns()
        {
            Lean.LeanTouch.ResetForHost();
            Soomla.Store.StoreEvents.ResetForHost();
            Soomla.Store.SoomlaStore.ResetForHost();
            GoogleAnalyticsV3.ResetForHost();
        }

        internal static void Write(string line)
        {
            Log.Add(line);
            Echo?.WriteLine(line);
        }
    }
}
