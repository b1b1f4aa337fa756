// Stand-in for NGUI's TweenAlpha (widget kit not rebuilt): tweens the alpha of the object's widget, else its panel, else its first child widget.
using UnityEngine;

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    // Used when the object has no widget or panel.
    float mAlpha = 1f;

    public float alpha
    {
        get
        {
            UIWidget widget;
            UIPanel panel;
            Target(out widget, out panel);
            if (widget != null) return widget.alpha;
            if (panel != null) return panel.alpha;
            return mAlpha;
        }
        set
        {
            UIWidget widget;
            UIPanel panel;
            Target(out widget, out panel);
            if (widget != null) widget.alpha = value;
            else if (panel != null) panel.alpha = value;
            else mAlpha = value;
        }
    }

    public float value
    {
        get { return alpha; }
        set { alpha = value; }
    }

    void Target(out UIWidget widget, out UIPanel panel)
    {
        panel = null;
        widget = GetComponent<UIWidget>();
        if (widget != null) return;
        panel = GetComponent<UIPanel>();
        if (panel != null) return;
        widget = GetComponentInChildren<UIWidget>(true);
    }

    protected override void OnUpdate(float factor)
    {
        alpha = Mathf.Lerp(from, to, factor);
    }

    // From the current alpha to the given one.
    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.alpha;
        comp.to = alpha;
        if (duration <= 0f) comp.FinishAtOnce();
        return comp;
    }
}
