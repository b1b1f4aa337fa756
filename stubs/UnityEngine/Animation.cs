// Stand-in for Unity's legacy Animation (engine not rebuilt; animates nothing): play state per clip name.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationState
    {
        public string name { get; internal set; }
        public bool enabled { get; set; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public int layer { get; set; }
        public WrapMode wrapMode { get; set; }
    }

    public class Animation : Behaviour
    {
        WrapMode mode;
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        // Sets the mode of every state, and of states made later.
        public WrapMode wrapMode
        {
            get { return mode; }
            set
            {
                mode = value;
                foreach (AnimationState s in states.Values) s.wrapMode = value;
            }
        }

        // Any name gives a state (there are no clip assets to check against).
        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                if (!states.TryGetValue(name, out s))
                {
                    s = new AnimationState { name = name, wrapMode = mode };
                    states[name] = s;
                }
                return s;
            }
        }

        // The default clip has no name here.
        public bool Play() { return Play(""); }

        // Plays the named clip alone, from the start.
        public bool Play(string animation)
        {
            Stop();
            AnimationState s = this[animation];
            s.time = 0f;
            s.enabled = true;
            return true;
        }

        public void CrossFade(string animation)
        {
            AnimationState s = this[animation];
            bool wasOn = s.enabled;
            Stop();
            s.enabled = true;
            if (!wasOn) s.time = 0f;
        }

        public void Stop()
        {
            foreach (AnimationState s in states.Values)
            {
                s.enabled = false;
                s.time = 0f;
            }
        }
    }
}
