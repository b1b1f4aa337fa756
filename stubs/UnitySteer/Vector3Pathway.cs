// Stand-in for UnitySteer's Vector3Pathway (steering library not rebuilt): a polyline path with cumulative lengths and nearest point.
using UnityEngine;

namespace UnitySteer
{
    public class Vector3Pathway
    {
        // The path's points; a cyclic path gets its first point again at the end (the closing segment).
        Vector3[] points;
        // lengths[i] = distance along the path from points[0] to points[i].
        float[] lengths;

        public Vector3Pathway(Vector3[] points, float radius, bool cyclic)
        {
            Radius = radius;
            int n = points == null ? 0 : points.Length;
            bool close = cyclic && n > 1 && points[0] != points[n - 1];
            this.points = new Vector3[close ? n + 1 : n];
            for (int i = 0; i < n; i++) this.points[i] = points[i];
            if (close) this.points[n] = points[0];
            lengths = new float[this.points.Length];
            for (int i = 1; i < this.points.Length; i++)
                lengths[i] = lengths[i - 1] + Vector3.Distance(this.points[i - 1], this.points[i]);
        }

        public float Radius { get; set; }

        public float TotalPathLength { get { return lengths.Length == 0 ? 0f : lengths[lengths.Length - 1]; } }

        // Distance along the path of the path point nearest to the given point.
        public float MapPointToPathDistance(Vector3 point)
        {
            float distance;
            Nearest(point, out distance);
            return distance;
        }

        // The path point nearest to the given point.
        public Vector3 MapPointToPath(Vector3 point)
        {
            float distance;
            return Nearest(point, out distance);
        }

        Vector3 Nearest(Vector3 point, out float pathDistance)
        {
            pathDistance = 0f;
            if (points.Length == 0) return Vector3.zero;
            Vector3 best = points[0];
            float bestSqr = (point - best).sqrMagnitude;
            for (int i = 1; i < points.Length; i++)
            {
                Vector3 a = points[i - 1];
                Vector3 ab = points[i] - a;
                float segment = lengths[i] - lengths[i - 1];
                float t = segment > 0f ? Mathf.Clamp01(Vector3.Dot(point - a, ab) / (segment * segment)) : 0f;
                Vector3 onSegment = a + ab * t;
                float sqr = (point - onSegment).sqrMagnitude;
                if (sqr < bestSqr)
                {
                    bestSqr = sqr;
                    best = onSegment;
                    pathDistance = lengths[i - 1] + segment * t;
                }
            }
            return best;
        }
    }
}
