// Stand-in for NGUI's UIScrollView (widget kit not rebuilt): scrolling moves the view's object; ResetPosition puts it back where it started.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    bool mStartKnown;
    Vector3 mStartPosition;

    void Awake()
    {
        RememberStart();
    }

    void RememberStart()
    {
        if (mStartKnown) return;
        mStartPosition = transform.localPosition;
        mStartKnown = true;
    }

    // Back to the start: the top of the content in view.
    public void ResetPosition()
    {
        RememberStart();
        transform.localPosition = mStartPosition;
    }

    public void MoveRelative(Vector3 relative)
    {
        RememberStart();
        transform.localPosition += relative;
    }
}
