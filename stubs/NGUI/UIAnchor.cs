// Stand-in for NGUI's UIAnchor (widget kit not rebuilt): the offset relative to the screen, kept as a value (no screen-edge anchoring is done).
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
    public Vector2 relativeOffset;
}
