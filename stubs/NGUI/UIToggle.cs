// Stand-in for NGUI's UIToggle (widget kit not rebuilt): a checked state with radio groups; each change (and the state at Start) is sent to eventReceiver.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    static readonly List<UIToggle> list = new List<UIToggle>();

    // Toggles sharing a non-zero group are radio buttons: checking one unchecks the others.
    public int group;
    public GameObject eventReceiver;
    public string functionName = "OnActivate";

    bool mIsActive;
    bool mStarted;

    // As in NGUI, a state set before Start is only recorded; Start then reports it.
    public bool value
    {
        get { return mIsActive; }
        set { Set(value); }
    }

    public bool isChecked
    {
        get { return value; }
        set { this.value = value; }
    }

    void OnEnable()
    {
        list.Add(this);
    }

    void OnDisable()
    {
        list.Remove(this);
    }

    void Start()
    {
        bool state = mIsActive;
        mIsActive = !state;
        mStarted = true;
        Set(state);
    }

    // A click flips the state; a checked radio button stays checked.
    void OnClick()
    {
        if (!enabled) return;
        if (group != 0 && mIsActive) return;
        value = !mIsActive;
    }

    void Set(bool state)
    {
        if (!mStarted)
        {
            mIsActive = state;
            return;
        }
        if (mIsActive == state) return;
        if (state && group != 0)
            foreach (UIToggle other in list.ToArray())
                if (other != null && other != this && other.group == group) other.Set(false);
        mIsActive = state;
        if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
            eventReceiver.SendMessage(functionName, state, SendMessageOptions.DontRequireReceiver);
    }
}
