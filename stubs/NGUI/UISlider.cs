// Stand-in for NGUI's UISlider (widget kit not rebuilt): a 0..1 value (snapped to numberOfSteps), shown as its foreground's fill; a change is sent to eventReceiver.
using UnityEngine;

public class UISlider : MonoBehaviour
{
    public UIWidget foregroundWidget;
    public int numberOfSteps;
    // NGUI 3.0's legacy notification: functionName is sent to eventReceiver, with the new value, when the value changes.
    public GameObject eventReceiver;
    public string functionName = "OnSliderChange";

    float mValue = 1f;

    public float value
    {
        get
        {
            if (numberOfSteps > 1) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
            return mValue;
        }
        set
        {
            float before = this.value;
            mValue = Mathf.Clamp01(value);
            float after = this.value;
            if (before == after) return;
            ForceUpdate();
            if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
                eventReceiver.SendMessage(functionName, after, SendMessageOptions.DontRequireReceiver);
        }
    }

    // Shows the value on the foreground: a sprite's fill amount.
    public void ForceUpdate()
    {
        UISprite sprite = foregroundWidget as UISprite;
        if (sprite != null) sprite.fillAmount = value;
    }
}
