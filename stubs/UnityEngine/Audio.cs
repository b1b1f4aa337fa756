// Stand-in for Unity's AudioSource and AudioClip (engine not rebuilt; sounds nothing): play state timed by clip length.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        // A placeholder clip lasts one second.
        public float length { get; internal set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public float pitch = 1f;

        bool playing;
        float playEnd, oneShotEnd = float.NegativeInfinity;

        // Playing from Play until Stop, or until the clip's length has passed (never, when looping);
        // a one-shot also counts while its clip lasts.
        public bool isPlaying
        {
            get
            {
                bool main = playing && (loop || Time.time < playEnd);
                return main || Time.time < oneShotEnd;
            }
        }

        // Component.active of Unity 4: the object's active state.
        public bool active
        {
            get { return gameObject.activeInHierarchy; }
            set { gameObject.SetActive(value); }
        }

        // Without a clip nothing plays.
        public void Play()
        {
            if (clip == null) return;
            playing = true;
            playEnd = Time.time + clip.length;
        }

        public void Stop()
        {
            playing = false;
            oneShotEnd = float.NegativeInfinity;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null) return;
            oneShotEnd = Mathf.Max(oneShotEnd, Time.time + clip.length);
        }
    }
}
