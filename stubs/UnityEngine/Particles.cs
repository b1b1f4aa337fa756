// Stand-in for Unity's ParticleSystem (engine not rebuilt; draws nothing): play state only.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
    }
}
