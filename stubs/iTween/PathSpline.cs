// Stand-in helper for iTween's path curves (tween library not rebuilt): a Catmull-Rom curve through points, shared by iTween and iTweenPath.
using System.Collections.Generic;
using UnityEngine;

internal static class PathSpline
{
    // Control points: the path with one extra point at each end. A path whose last point repeats the first is a loop,
    // so its ends take their neighbours across the join; an open path's ends are mirrored.
    static Vector3[] Controls(Vector3[] pts)
    {
        int n = pts.Length;
        Vector3[] c = new Vector3[n + 2];
        for (int i = 0; i < n; i++) c[i + 1] = pts[i];
        if (n > 2 && pts[0] == pts[n - 1])
        {
            c[0] = pts[n - 2];
            c[n + 1] = pts[1];
        }
        else
        {
            c[0] = pts[0] + (pts[0] - pts[1]);
            c[n + 1] = pts[n - 1] + (pts[n - 1] - pts[n - 2]);
        }
        return c;
    }

    // Point at u in [0, 1]: each segment between two points takes an equal share of u, whatever its length.
    public static Vector3 PointAt(Vector3[] pts, float u)
    {
        if (pts.Length == 1) return pts[0];
        return PointAt(Controls(pts), pts.Length - 1, u);
    }

    static Vector3 PointAt(Vector3[] c, int segments, float u)
    {
        u = Mathf.Clamp01(u);
        float f = u * segments;
        int s = Mathf.Min((int)f, segments - 1);
        float t = f - s;
        Vector3 p0 = c[s], p1 = c[s + 1], p2 = c[s + 2], p3 = c[s + 3];
        float t2 = t * t, t3 = t2 * t;
        return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
    }

    // The curve sampled `perSegment` times per segment: (n - 1) * perSegment + 1 points, from the first point to the last.
    public static Vector3[] Sample(Vector3[] pts, int perSegment)
    {
        int n = pts.Length;
        if (n < 2) return (Vector3[])pts.Clone();
        if (perSegment < 1) perSegment = 1;
        Vector3[] c = Controls(pts);
        int count = (n - 1) * perSegment;
        Vector3[] result = new Vector3[count + 1];
        for (int k = 0; k < count; k++) result[k] = PointAt(c, n - 1, (float)k / count);
        result[count] = pts[n - 1];
        return result;
    }

    // `count` points (at least 2) at equal distances along a polyline, from its first point to its last.
    public static Vector3[] EvenlySpaced(Vector3[] line, int count)
    {
        if (line.Length < 2) return (Vector3[])line.Clone();
        float[] lengths = new float[line.Length];
        for (int i = 1; i < line.Length; i++) lengths[i] = lengths[i - 1] + Vector3.Distance(line[i - 1], line[i]);
        float total = lengths[line.Length - 1];
        if (count < 2) count = 2;
        List<Vector3> result = new List<Vector3>(count);
        int seg = 1;
        for (int j = 0; j < count - 1; j++)
        {
            float d = total * j / (count - 1);
            while (seg < line.Length - 1 && lengths[seg] < d) seg++;
            float len = lengths[seg] - lengths[seg - 1];
            float t = len > 0f ? (d - lengths[seg - 1]) / len : 0f;
            result.Add(Vector3.Lerp(line[seg - 1], line[seg], t));
        }
        result.Add(line[line.Length - 1]);
        return result.ToArray();
    }

    public static float Length(Vector3[] line)
    {
        float total = 0f;
        for (int i = 1; i < line.Length; i++) total += Vector3.Distance(line[i - 1], line[i]);
        return total;
    }
}
