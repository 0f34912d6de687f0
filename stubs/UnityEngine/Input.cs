// Stand-in for Unity's Input, Touch, TouchPhase and KeyCode: one finger and the keys, fed by the
// console's touch, swipe and key commands (InputCommands.cs); one-frame states reset at frame end.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public enum KeyCode
    {
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Mouse0,
        Mouse1
    }

    public struct Touch
    {
        internal TouchPhase mPhase;

        public int fingerId => 0;

        public TouchPhase phase => mPhase;
    }

    public static class Input
    {
        private static bool sTouching;
        private static TouchPhase sPhase;
        private static Vector3 sPosition;
        private static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();

        public static int touchCount => sTouching ? 1 : 0;

        public static Touch GetTouch(int index)
        {
            if (!sTouching || index != 0) throw new ArgumentException("Index out of bounds.");
            return new Touch { mPhase = sPhase };
        }

        public static Vector3 mousePosition => sPosition;

        public static bool GetMouseButtonDown(int button) =>
            button == 0 ? KeysDown.Contains(KeyCode.Mouse0) : button == 1 && KeysDown.Contains(KeyCode.Mouse1);

        public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);

        /// <summary>The finger in this frame; a touch beginning also presses mouse button 0.</summary>
        internal static void SetTouch(TouchPhase phase, Vector2 point)
        {
            sTouching = true;
            sPhase = phase;
            sPosition = point;
            if (phase == TouchPhase.Began) KeysDown.Add(KeyCode.Mouse0);
        }

        internal static void PressKey(KeyCode key) => KeysDown.Add(key);

        /// <summary>End of frame: key presses last one frame, an ended touch is gone, a begun one holds still.</summary>
        internal static void EndFrame()
        {
            KeysDown.Clear();
            if (sPhase == TouchPhase.Ended || sPhase == TouchPhase.Canceled) sTouching = false;
            else if (sTouching) sPhase = TouchPhase.Stationary;
        }
    }
}
