// Stand-in for NGUI's NGUITools (widget kit not rebuilt): adding children from prefabs, widget colliders, finding the camera for a layer and parents.
using UnityEngine;

public static class NGUITools
{
    // A copy of the prefab under the parent, at its origin, on the parent's layer.
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = Object.Instantiate(prefab) as GameObject;
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    // A box collider around the object's widgets (added if missing), flat in z.
    public static void AddWidgetCollider(GameObject go)
    {
        if (go == null) return;
        BoxCollider box = go.GetComponent<BoxCollider>();
        if (box == null) box = go.AddComponent<BoxCollider>();
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform, go.transform);
        box.center = b.center;
        box.size = new Vector3(b.size.x, b.size.y, 0f);
    }

    // The first active camera that draws the layer, preferring one that sits on that layer itself (a UI camera).
    public static Camera FindCameraForLayer(int layer)
    {
        int mask = 1 << layer;
        Camera[] cameras = Camera.allCameras;
        foreach (Camera cam in cameras)
            if (cam.gameObject.layer == layer && (cam.cullingMask & mask) != 0) return cam;
        foreach (Camera cam in cameras)
            if ((cam.cullingMask & mask) != 0) return cam;
        return null;
    }

    // The component on the object or on the nearest parent that has one.
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null) return null;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T comp = t.gameObject.GetComponent<T>();
            if (comp != null) return comp;
        }
        return null;
    }

    // The top object of the hierarchy the object is in.
    public static GameObject GetRoot(GameObject go)
    {
        Transform t = go.transform;
        while (t.parent != null) t = t.parent;
        return t.gameObject;
    }
}
