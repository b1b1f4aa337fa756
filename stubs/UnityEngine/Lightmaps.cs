// Stand-in for Unity's lightmap settings (engine not rebuilt; lights nothing): the list of lightmap textures.
namespace UnityEngine
{
    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
    }

    public class LightmapData
    {
        public Texture2D lightmapFar { get; set; }
    }
}
