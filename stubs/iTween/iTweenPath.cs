// Stand-in for iTween's iTweenPath (tween library not rebuilt): named node paths registered when enabled, plus the game's custom statics (constant-spacing fix, smoothing, clearing).
using System.Collections.Generic;
using UnityEngine;

public class iTweenPath : MonoBehaviour
{
    public string pathName = "";
    public List<Vector3> nodes = new List<Vector3>();

    // Names are matched without case. Fixed points replace a path's nodes for GetPath/GetPathPoints until the path
    // is registered again or the registry is cleared.
    static readonly Dictionary<string, iTweenPath> paths = new Dictionary<string, iTweenPath>();
    static readonly Dictionary<string, Vector3[]> fixedPaths = new Dictionary<string, Vector3[]>();

    void OnEnable()
    {
        string key = pathName.ToLower();
        paths[key] = this;
        fixedPaths.Remove(key);
    }

    public static Vector3[] GetPath(string requestedName)
    {
        string key = requestedName.ToLower();
        Vector3[] fixedPoints;
        if (fixedPaths.TryGetValue(key, out fixedPoints)) return (Vector3[])fixedPoints.Clone();
        iTweenPath path;
        if (paths.TryGetValue(key, out path)) return path.nodes.ToArray();
        Debug.Log("iTweenPath: no path named " + requestedName);
        return null;
    }

    public static Vector3[] GetPathPoints(string requestedName)
    {
        return GetPath(requestedName);
    }

    // Resamples the named path (a curve through its nodes, measured with `resolution` samples per node segment) into
    // points `spacing` apart along the curve (rounded so that every step is equal and the last point is the path's
    // end), so that anything stepping through the points one by one moves at a constant speed. Always starts from the
    // registered nodes, so calling it again gives the same points.
    public static void FixConstantSpeedPath(string name, int resolution, float spacing)
    {
        string key = name.ToLower();
        iTweenPath path;
        if (!paths.TryGetValue(key, out path))
        {
            Debug.Log("iTweenPath: no path named " + name);
            return;
        }
        Vector3[] curve = PathSpline.Sample(path.nodes.ToArray(), resolution);
        if (curve.Length < 2)
        {
            fixedPaths[key] = curve;
            return;
        }
        int steps = spacing > 0f ? Mathf.Max(1, Mathf.RoundToInt(PathSpline.Length(curve) / spacing)) : curve.Length - 1;
        fixedPaths[key] = PathSpline.EvenlySpaced(curve, steps + 1);
    }

    // A curve through the given points: with resolution > 0, `resolution` points per segment between two given points
    // (first and last points kept); with resolution <= 0 (a drawn stroke), as many points as given, evenly spaced
    // along the curve, so each point stands for the same length of stroke however fast it was drawn.
    public static Vector3[] GetPathPointsFromArray(Vector3[] path, int resolution)
    {
        if (path.Length < 2) return (Vector3[])path.Clone();
        if (resolution > 0) return PathSpline.Sample(path, resolution);
        return PathSpline.EvenlySpaced(PathSpline.Sample(path, 10), path.Length);
    }

    public static void clearPaths()
    {
        paths.Clear();
        fixedPaths.Clear();
    }
}
