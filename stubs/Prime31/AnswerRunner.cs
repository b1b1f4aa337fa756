// Stand-in part (not Prime31 API): the plug-ins answer on the next frame, from the Update of a hidden object that survives scene loads.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    internal class AnswerRunner : MonoBehaviour
    {
        static AnswerRunner runner;
        static readonly List<Action> pending = new List<Action>();

        // Queues an answer; the runner object is made again after EngineLoop.Reset destroyed it
        // (answers queued before the reset are dropped with it).
        internal static void post(Action answer)
        {
            if (runner == null)
            {
                pending.Clear();
                GameObject go = new GameObject("Prime31Answers");
                DontDestroyOnLoad(go);
                runner = go.AddComponent<AnswerRunner>();
            }
            pending.Add(answer);
        }

        void Update()
        {
            if (pending.Count == 0) return;
            Action[] due = pending.ToArray();
            pending.Clear();
            foreach (Action answer in due)
                answer();
        }
    }
}
