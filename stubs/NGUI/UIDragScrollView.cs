// Stand-in for NGUI's UIDragScrollView (widget kit not rebuilt): a drag on this widget moves its scroll view by the drag's delta (in the UI's units, as UICamera casts no rays here).
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;

    void OnDrag(Vector2 delta)
    {
        scrollView.MoveRelative(new Vector3(delta.x, delta.y, 0f));
    }
}
