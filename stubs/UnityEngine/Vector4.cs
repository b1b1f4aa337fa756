// Stand-in for Unity's Vector4 (engine not rebuilt): the four components, as NGUI's UIPanel.clipRange holds them.
namespace UnityEngine
{
    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;
    }
}
