/*
 * Splits a simple polygon into triangles by ear clipping and returns index triples into the points
 * given to the constructor. Triangulate orders the vertices counter-clockwise by the signed Area,
 * then repeatedly asks Snip whether three consecutive remaining vertices form an ear, and Snip
 * uses InsideTriangle to reject any ear that contains another vertex.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Triangulator
{
    List<Vector2> m_points = new List<Vector2>();

    public Triangulator(Vector2[] points)
    {
        m_points = new List<Vector2>(points);
    }

    public int[] Triangulate()
    {
        List<int> indices = new List<int>();

        int n = m_points.Count;
        // Fewer than three points give an empty array.
        if (n < 3)
        {
            return indices.ToArray();
        }

        int[] V = new int[n];
        // A positive signed area means the points already wind counter-clockwise; otherwise V
        // lists them backwards, so every ear cut below is counter-clockwise.
        if (Area() > 0)
        {
            for (int v = 0; v < n; v++)
            {
                V[v] = v;
            }
        }
        else
        {
            for (int v = 0; v < n; v++)
            {
                V[v] = (n - 1) - v;
            }
        }

        int nv = n;
        // count allows 2*nv tries without a cut; if no ear turns up in that many, the polygon is
        // not simple and the triangles found so far are returned.
        int count = 2 * nv;
        int m = 0;
        for (int v = nv - 1; nv > 2;)
        {
            if ((count--) <= 0)
            {
                return indices.ToArray();
            }

            // u, v, w are three consecutive positions in V, wrapping to 0, so the first try is
            // nv-1, 0, 1.
            int u = v;
            if (nv <= u)
            {
                u = 0;
            }
            v = u + 1;
            if (nv <= v)
            {
                v = 0;
            }
            int w = v + 1;
            if (nv <= w)
            {
                w = 0;
            }
            if (Snip(u, v, w, nv, V))
            {
                int a, b, c, s, t;
                a = V[u];
                b = V[v];
                c = V[w];
                indices.Add(a);
                indices.Add(b);
                indices.Add(c);
                m++;
                // Removes the ear tip V[v] by shifting the rest down; a square, for example, ends
                // after two cuts with six indices.
                for (s = v, t = v + 1; t < nv; s++, t++)
                {
                    V[s] = V[t];
                }
                nv--;
                count = 2 * nv;
            }
        }

        // Reversing the list turns every counter-clockwise triangle into clockwise order.
        indices.Reverse();
        return indices.ToArray();
    }

    private float Area()
    {
        int n = m_points.Count;
        float A = 0.0f;
        // Shoelace sum over each edge p->q gives twice the signed area, positive for
        // counter-clockwise points.
        for (int p = n - 1, q = 0; q < n; p = q++)
        {
			Vector2 pval = m_points[p];
			Vector2 qval = m_points[q];
			A += pval.x * qval.y - qval.x * pval.y;
        }
        return (A * 0.5f);
    }

    private bool Snip(int u, int v, int w, int n, int[] V)
    {
        int p;
		Vector2 A = m_points[V[u]];
		Vector2 B = m_points[V[v]];
		Vector2 C = m_points[V[w]];

        // A cross product below Epsilon means the corner at B is reflex or collinear, so it cannot
        // be an ear.
        if (Mathf.Epsilon > (((B.x - A.x) * (C.y - A.y)) - ((B.y - A.y) * (C.x - A.x))))
        {
            return false;
        }

        for (p = 0; p < n; p++)
        {
            if ((p == u) || (p == v) || (p == w))
            {
                continue;
            }

			Vector2 P = m_points[V[p]];
            if (InsideTriangle(A, B, C, P))
            {
                return false;
            }
        }

        return true;
    }

    private bool InsideTriangle(Vector2 A, Vector2 B, Vector2 C, Vector2 P)
    {
		float ax = C.x - B.x;
		float ay = C.y - B.y;
		float bx = A.x - C.x;
		float by = A.y - C.y;
		float cx = B.x - A.x;
		float cy = B.y - A.y;
		float apx = P.x - A.x;
		float apy = P.y - A.y;
		float bpx = P.x - B.x;
		float bpy = P.y - B.y;
		float cpx = P.x - C.x;
		float cpy = P.y - C.y;
        
		float bCROSScp, aCROSSbp, cCROSSap;
        
		bCROSScp = ax * bpy - ay * bpx;
		aCROSSbp = cx * apy - cy * apx;
		cCROSSap = bx * cpy - by * cpx;

		// All three cross products must be non-negative, so a point lying on an edge also counts
		// as inside.
		return ((aCROSSbp >= 0.0f) && (bCROSScp >= 0.0f) && (cCROSSap >= 0.0f));
    }

}
