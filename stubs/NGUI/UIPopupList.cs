// Stand-in for NGUI's UIPopupList (widget kit not rebuilt): the selected item; a change is sent to eventReceiver.
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
    public GameObject eventReceiver;
    public string functionName = "OnSelectionChange";

    string mSelectedItem;

    public string value
    {
        get { return mSelectedItem; }
        set
        {
            if (mSelectedItem == value) return;
            mSelectedItem = value;
            if (mSelectedItem != null && eventReceiver != null && !string.IsNullOrEmpty(functionName))
                eventReceiver.SendMessage(functionName, mSelectedItem, SendMessageOptions.DontRequireReceiver);
        }
    }
}
