// Stand-in for Unity's Coroutine and yield instructions (engine not rebuilt): what a coroutine waits on, run by EngineLoop.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    // A running coroutine: its routine stack (nested IEnumerators on top) and what it waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { NextFrame, Seconds, EndOfFrame, Done }

        internal MonoBehaviour m_Owner;
        internal string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Finished;
        internal Wait m_Wait;
        internal float m_Until;
        internal object m_WaitOn;
        internal int m_YieldFrame;
        internal long m_YieldStep;

        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // A scene load in progress (Application.LoadLevel*Async); done once the scene is built.
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }

        // 0 until loaded; 0.9 while held back by allowSceneActivation = false; 1 when done.
        public float progress { get; internal set; }

        public bool allowSceneActivation { get; set; } = true;
    }
}
