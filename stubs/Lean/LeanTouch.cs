// Stand-in for the Lean Touch input package: a small replacement that reads the engine's touches.
using System.Collections.Generic;
using UnityEngine;

namespace Lean
{
    /// <summary>
    /// One finger on the screen; Up is true in the frame it is released.
    /// </summary>
    public class LeanFinger
    {
        public int Index;
        public bool Up;
        public float Age;
        public Vector2 StartScreenPosition;
        public Vector2 LastScreenPosition;
        public Vector2 ScreenPosition;
    }

    /// <summary>
    /// Reads Input's touches each frame into Fingers, raises OnFingerTap and sets PinchScale.
    /// </summary>
    public class LeanTouch : MonoBehaviour
    {
        public static List<LeanFinger> Fingers = new List<LeanFinger>();
        public static event System.Action<LeanFinger> OnFingerTap;
        public static float PinchScale = 1.0f;

        public const float TapTime = 0.5f;
        public const float TapDistance = 20.0f;

        void Update()
        {
            Fingers.RemoveAll(f => f.Up);
            foreach (var finger in Fingers)
            {
                // A finger the engine no longer reports counts as released.
                finger.Up = true;
                finger.Age += Time.deltaTime;
                finger.LastScreenPosition = finger.ScreenPosition;
            }
            for (int i = 0; i < Input.touchCount; i++)
            {
                Touch touch = Input.GetTouch(i);
                LeanFinger finger = Fingers.Find(f => f.Index == touch.fingerId);
                if (finger == null)
                {
                    finger = new LeanFinger { Index = touch.fingerId, StartScreenPosition = touch.position, LastScreenPosition = touch.position };
                    Fingers.Add(finger);
                }
                finger.ScreenPosition = touch.position;
                finger.Up = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
            }

            PinchScale = 1.0f;
            if (Fingers.Count > 1)
            {
                float last = Spread(true);
                if (last > 0.0f)
                {
                    PinchScale = Spread(false) / last;
                }
            }

            foreach (var finger in Fingers.ToArray())
            {
                if (finger.Up && finger.Age <= TapTime && Vector2.Distance(finger.StartScreenPosition, finger.ScreenPosition) <= TapDistance && OnFingerTap != null)
                {
                    OnFingerTap(finger);
                }
            }
        }

        /// <summary>
        /// Mean distance of the fingers from their centre, now or in the last frame.
        /// </summary>
        static float Spread(bool last)
        {
            Vector2 centre = Vector2.zero;
            foreach (var finger in Fingers)
            {
                centre += last ? finger.LastScreenPosition : finger.ScreenPosition;
            }
            centre /= Fingers.Count;
            float total = 0.0f;
            foreach (var finger in Fingers)
            {
                total += Vector2.Distance(centre, last ? finger.LastScreenPosition : finger.ScreenPosition);
            }
            return total / Fingers.Count;
        }

        internal static void ResetForHost()
        {
            Fingers.Clear();
            OnFingerTap = null;
            PinchScale = 1.0f;
        }
    }
}
