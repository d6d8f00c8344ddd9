using UnityEngine;

public static class TALTADORFloodFill
{
    /// <summary>
    /// Fills the area around (x, y) in colors and writes colors into tex; the caller calls Apply.
    /// </summary>
    public static void floodFill(Texture2D tex, ref Color32[] colors, int x, int y, Color fill, bool[] persistentLayer)
    {
        TextureUtil.floodFillLineGetRegion(new IntVector2(x, y), ref colors, persistentLayer, tex.width, tex.height, fill);
        tex.SetPixels32(colors);
    }
}
