// Stand-in for NGUI's UIRoot (widget kit not rebuilt): the pixel size adjustment, a value (1 = UI pixels are screen pixels).
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public float pixelSizeAdjustment = 1f;
}
