// Stand-in for Unity's Renderer and LineRenderer (engine not rebuilt; draws nothing): materials, flags and line points as values.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public int lightmapIndex = -1;
        Material[] mats;
        // Whether mats are this renderer's own copies (not copied by Instantiate, so a clone makes its own).
        [NonSerialized] bool ownMats;

        // As in Unity, reading material(s) first gives this renderer its own copies of the materials
        // it shares (with the object it was instantiated from); one with none gets a plain material.
        Material[] Mats
        {
            get
            {
                if (mats == null || mats.Length == 0)
                {
                    mats = new[] { new Material(Shader.Find("Diffuse")) };
                    ownMats = true;
                }
                if (!ownMats)
                {
                    mats = (Material[])mats.Clone();
                    for (int i = 0; i < mats.Length; i++)
                        if (mats[i] != null) mats[i] = new Material(mats[i]);
                    ownMats = true;
                }
                return mats;
            }
        }

        public Material material
        {
            get { return Mats[0]; }
            set
            {
                if (mats == null || mats.Length == 0) mats = new Material[1];
                else if (!ownMats) mats = (Material[])mats.Clone();
                mats[0] = value;
                ownMats = true;
            }
        }

        public Material[] materials
        {
            get { return (Material[])Mats.Clone(); }
            set
            {
                mats = value == null ? null : (Material[])value.Clone();
                ownMats = true;
            }
        }
    }

    public class LineRenderer : Renderer
    {
        public bool useWorldSpace = true;
        Vector3[] points = new Vector3[0];

        // Colours and widths last given (readable here for tests; Unity 4 has setters only).
        public Color startColor { get; private set; } = Color.white;
        public Color endColor { get; private set; } = Color.white;
        public float startWidth { get; private set; } = 1f;
        public float endWidth { get; private set; } = 1f;

        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }

        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }

        // Keeps the points already set that fit the new count; new ones are zero.
        public void SetVertexCount(int count) { Array.Resize(ref points, Math.Max(0, count)); }

        // An index outside the vertex count is ignored, as the engine only logs it.
        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < points.Length) points[index] = position;
        }

        // Stand-in reader for tests (later Unity versions have this name).
        public int positionCount { get { return points.Length; } }
    }
}
