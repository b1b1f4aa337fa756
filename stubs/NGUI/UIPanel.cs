// Stand-in for NGUI's UIPanel (widget kit not rebuilt): the panel's alpha and clipping rectangle as values; Refresh has no draw calls to rebuild.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    // NGUI's clipRange is a Vector4, which the engine stand-in does not have: the same four fields here.
    public struct ClipRect
    {
        public float x, y, z, w;
    }

    public float alpha = 1f;
    // x, y: centre; z, w: width and height of the clipped area.
    public ClipRect clipRange;

    public void Refresh()
    {
    }
}
