// Stand-in for Unity's MonoBehaviour (engine not rebuilt): coroutines, Invoke, and the state the frame loop keeps per script.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // Frame-loop state: Awake done, Start done, OnEnable sent (and not yet undone by OnDisable), queued for deferred Awake.
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_EnableSent;
        internal bool m_Queued;

        // Runs the routine now up to its first yield, then on in the frame loop.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            return EngineLoop.StartCoroutine(this, routine, null);
        }

        // The named method (taking no argument, or the one given) must return IEnumerator.
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator routine = EngineLoop.CallForRoutine(this, methodName, value);
            if (routine == null) return null;
            return EngineLoop.StartCoroutine(this, routine, methodName);
        }

        // Stops this script's coroutines started by that method name.
        public void StopCoroutine(string methodName) { EngineLoop.StopCoroutines(this, c => c.m_MethodName == methodName); }

        public void StopAllCoroutines() { EngineLoop.StopCoroutines(this, c => true); }

        // Calls the named method (no arguments) after `time` seconds, even while this script is disabled.
        public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time); }
    }
}
