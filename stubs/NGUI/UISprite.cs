// Stand-in for NGUI's UISprite (widget kit not rebuilt): the sprite name and fill amount it would draw, kept as values.
using UnityEngine;

public class UISprite : UIWidget
{
    public string spriteName;

    float mFillAmount = 1f;

    // Kept within 0..1, as NGUI does.
    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }
}
