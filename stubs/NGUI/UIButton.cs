// Stand-in for NGUI's UIButton (widget kit not rebuilt): enabled state (its collider's, when it has one) and the default/disabled colour of its widget.
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public Color disabledColor = Color.grey;

    bool mEnabled = true;
    bool mColorKnown;
    Color mDefaultColor;

    // As in NGUI, a button without an enabled collider takes no clicks; without a collider the state is kept here.
    public bool isEnabled
    {
        get
        {
            Collider col = collider;
            return col != null ? col.enabled : mEnabled;
        }
        set
        {
            if (isEnabled == value) return;
            mEnabled = value;
            Collider col = collider;
            if (col != null) col.enabled = value;
            UpdateColor(value, false);
        }
    }

    // Colours the button's widget at once (NGUI fades over 0.15 s unless immediate); the default colour is the one the
    // widget had when first coloured here.
    public void UpdateColor(bool shouldBeEnabled, bool immediate)
    {
        UIWidget widget = GetComponentInChildren<UIWidget>(true);
        if (widget == null) return;
        if (!mColorKnown)
        {
            mDefaultColor = widget.color;
            mColorKnown = true;
        }
        widget.color = shouldBeEnabled ? mDefaultColor : disabledColor;
    }
}
