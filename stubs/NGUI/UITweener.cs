// Stand-in for NGUI's UITweener (widget kit not rebuilt): runs its tween over `duration` of game time after `delay`, forwards or in reverse, then sends callWhenFinished to eventReceiver.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float delay;
    public float duration = 1f;
    public GameObject eventReceiver;
    public string callWhenFinished;

    // 0 = start values, 1 = end values; direction +1 plays forward, -1 in reverse.
    float mFactor;
    float mDirection = 1f;
    bool mStarted;
    float mStartTime;

    protected void Update()
    {
        float now = Time.time;
        if (!mStarted)
        {
            mStarted = true;
            mStartTime = now + delay;
        }
        if (now < mStartTime) return;
        mFactor += (duration > 0f ? Time.deltaTime / duration : 1f) * mDirection;
        bool finished = mDirection > 0f ? mFactor >= 1f : mFactor <= 0f;
        mFactor = Mathf.Clamp01(mFactor);
        Sample(mFactor);
        if (!finished) return;
        // Disabled before the callback, so a callback that starts this tween again keeps it running.
        enabled = false;
        if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
            eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
    }

    void Sample(float factor)
    {
        OnUpdate(factor);
    }

    protected abstract void OnUpdate(float factor);

    public void Play(bool forward)
    {
        mDirection = forward ? 1f : -1f;
        enabled = true;
    }

    // Back to the start of the current direction (the end values when playing in reverse), to run again from there.
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mDirection < 0f ? 1f : 0f;
        Sample(mFactor);
    }

    // Adds (or reuses) the tween on the object and plays it forward from the start, with no receiver. With no
    // duration it jumps to its end values at once.
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null) comp = go.AddComponent<T>();
        comp.mStarted = false;
        comp.duration = duration;
        comp.mFactor = 0f;
        comp.mDirection = 1f;
        comp.eventReceiver = null;
        comp.callWhenFinished = null;
        comp.enabled = true;
        if (duration <= 0f)
        {
            comp.Sample(1f);
            comp.enabled = false;
        }
        return comp;
    }

    // For Begin overloads of the subclasses, after they set their end values.
    protected void FinishAtOnce()
    {
        Sample(1f);
        enabled = false;
    }
}
