// Stand-in for iTween's iTweenEvent (tween library not rebuilt): its tween is set up in the editor, which is not rebuilt, so Play has nothing to start; Stop ends the object's tweens.
using UnityEngine;

public class iTweenEvent : MonoBehaviour
{
    public void Play()
    {
    }

    public void Stop()
    {
        iTween.Stop(gameObject);
    }
}
