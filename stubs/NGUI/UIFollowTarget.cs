// Stand-in for NGUI's UIFollowTarget (widget kit not rebuilt): each LateUpdate puts the object where its target shows on screen, seen through the UI camera.
using UnityEngine;

public class UIFollowTarget : MonoBehaviour
{
    public Transform target;
    public Camera gameCamera;
    public Camera uiCamera;

    void LateUpdate()
    {
        if (target == null || gameCamera == null || uiCamera == null) return;
        Vector3 screen = gameCamera.WorldToScreenPoint(target.position);
        transform.position = uiCamera.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0f));
        Vector3 local = transform.localPosition;
        local.z = 0f;
        transform.localPosition = local;
    }
}
