// Stand-in for NGUI's UICamera (widget kit not rebuilt): the event camera as a component to enable or disable; it casts no rays, so the host or a test sends OnClick/OnPress to widgets.
using UnityEngine;

public class UICamera : MonoBehaviour
{
}
