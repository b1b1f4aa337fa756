// Stand-in for NGUI's UIInput (widget kit not rebuilt): the typed text and the input focus, kept as values (the host or a test types by setting value).
using UnityEngine;

public class UIInput : MonoBehaviour
{
    string mValue = "";

    public bool selected;

    public string value
    {
        get { return mValue; }
        set { mValue = value ?? ""; }
    }

    // NGUI 3.0's older name for value.
    public string text
    {
        get { return value; }
        set { this.value = value; }
    }
}
