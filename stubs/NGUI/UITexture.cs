// Stand-in for NGUI's UITexture (widget kit not rebuilt): the texture and material it would draw, kept as values.
using UnityEngine;

public class UITexture : UIWidget
{
    public Texture mainTexture;
    public Material material;
}
