// Stand-in for NGUI's HUDText add-on (widget kit not rebuilt): Add spawns a label child that stays for its duration, then fades out over a second and is destroyed.
using System.Collections.Generic;
using UnityEngine;

public class HUDText : MonoBehaviour
{
    const float FadeTime = 1f;

    class Entry
    {
        public UILabel label;
        public float shownAt;
        public float stay;
        public float alpha;
    }

    readonly List<Entry> mList = new List<Entry>();

    // The spawned label's object is returned.
    public GameObject Add(object obj, Color c, float stayDuration)
    {
        GameObject go = new GameObject("HUDText label");
        go.layer = gameObject.layer;
        Transform t = go.transform;
        t.parent = transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        UILabel label = go.AddComponent<UILabel>();
        label.text = obj == null ? "" : obj.ToString();
        label.color = c;
        mList.Add(new Entry { label = label, shownAt = Time.time, stay = stayDuration, alpha = c.a });
        return go;
    }

    void Update()
    {
        float now = Time.time;
        for (int i = mList.Count - 1; i >= 0; i--)
        {
            Entry e = mList[i];
            if (e.label == null)
            {
                mList.RemoveAt(i);
                continue;
            }
            float fading = now - e.shownAt - e.stay;
            if (fading <= 0f) continue;
            if (fading >= FadeTime)
            {
                Destroy(e.label.gameObject);
                mList.RemoveAt(i);
            }
            else
                e.label.alpha = e.alpha * (1f - fading / FadeTime);
        }
    }
}
