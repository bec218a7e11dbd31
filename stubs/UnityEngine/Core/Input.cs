// Stand-in for UnityEngine.Input: only keys pressed through EngineDriver.PressKey, down for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only Escape is defined, unlike Unity's full KeyCode set.
    /// </summary>
    public enum KeyCode { Escape = 27 }

    public class Input
    {
        static readonly HashSet<KeyCode> s_Pending = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }

        internal static void Press(KeyCode key) { lock (s_Pending) s_Pending.Add(key); }

        // 每帧开始：上一帧按下的键松开，待按的键变为按下
        internal static void NextFrame()
        {
            s_Down.Clear();
            lock (s_Pending)
            {
                s_Down.UnionWith(s_Pending);
                s_Pending.Clear();
            }
        }
    }
}
