// Stand-in for NGUI's UIPanel (widget kit not rebuilt): the panel's alpha and clipping rectangle as values; Refresh has no draw calls to rebuild.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
    public float alpha = 1f;
    // x, y: centre; z, w: width and height of the clipped area.
    public Vector4 clipRange;

    public void Refresh()
    {
    }
}
