// Stand-in for NGUI's NGUIMath (widget kit not rebuilt): the bounds of a hierarchy's widgets, in another transform's local space.
using UnityEngine;

public static class NGUIMath
{
    // Every active widget under `child` (itself included) is a width x height rectangle centred on its object; the box
    // around their corners is given in `relativeTo`'s local space. No widgets: an empty box at the origin.
    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform child)
    {
        UIWidget[] widgets = child.GetComponentsInChildren<UIWidget>();
        if (widgets.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
        bool first = true;
        Bounds b = new Bounds();
        foreach (UIWidget w in widgets)
        {
            float hx = w.width * 0.5f, hy = w.height * 0.5f;
            Vector3[] corners = { new Vector3(-hx, -hy, 0f), new Vector3(-hx, hy, 0f), new Vector3(hx, hy, 0f), new Vector3(hx, -hy, 0f) };
            foreach (Vector3 corner in corners)
            {
                Vector3 p = relativeTo.InverseTransformPoint(w.transform.TransformPoint(corner));
                if (first)
                {
                    b = new Bounds(p, Vector3.zero);
                    first = false;
                }
                else
                    b.Encapsulate(p);
            }
        }
        return b;
    }
}
