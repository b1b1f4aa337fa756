// Stand-in for NGUI's UIGrid (widget kit not rebuilt): Reposition lays the children out in cells, row by row or column by column.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement { Horizontal, Vertical }

    public Arrangement arrangement = Arrangement.Horizontal;
    // Cells per row (Horizontal) or column (Vertical); 0 = a single line.
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    // Children in name order instead of hierarchy order.
    public bool sorted;
    public bool hideInactive = true;

    // Each child goes to its cell's local position (x to the right, y downwards), keeping its own z.
    public void Reposition()
    {
        Transform t = transform;
        List<Transform> children = new List<Transform>();
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            if (!hideInactive || child.gameObject.activeSelf) children.Add(child);
        }
        if (sorted) children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        int x = 0, y = 0;
        foreach (Transform child in children)
        {
            float z = child.localPosition.z;
            child.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, z)
                : new Vector3(cellWidth * y, -cellHeight * x, z);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
    }
}
