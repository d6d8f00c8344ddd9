/*
 * Rescales an image into a texture bilinearly, mapping each target pixel's centre back into the
 * source and blending the four nearest source pixels per channel with rounding. The source size is
 * read from tex before it is resized, so pixels must match tex's current size.
 */
using UnityEngine;

public static class TextureScale
{
    /// <summary>
    /// Resizes tex to newWidth x newHeight holding pixels (an image of tex's current size) scaled
    /// bilinearly, sampling at pixel centres.
    /// </summary>
    public static void Bilinear(Texture2D tex, Color32[] pixels, int newWidth, int newHeight)
    {
        int w = tex.width;
        int h = tex.height;
        var result = new Color32[newWidth * newHeight];
        for (int y = 0; y < newHeight; y++)
        {
            // For h 4 and newHeight 2, y 0 gives 1 - 0.5 = 0.5, half row 0 and half row 1; the
            // clamp keeps edge samples in 0..h-1 when enlarging.
            float sy = Mathf.Clamp((y + 0.5f) * h / newHeight - 0.5f, 0, h - 1);
            int y0 = (int)sy;
            int y1 = Mathf.Min(y0 + 1, h - 1);
            for (int x = 0; x < newWidth; x++)
            {
                float sx = Mathf.Clamp((x + 0.5f) * w / newWidth - 0.5f, 0, w - 1);
                int x0 = (int)sx;
                int x1 = Mathf.Min(x0 + 1, w - 1);
                Color32 bottom = lerp(pixels[x0 + y0 * w], pixels[x1 + y0 * w], sx - x0);
                Color32 top = lerp(pixels[x0 + y1 * w], pixels[x1 + y1 * w], sx - x0);
                result[x + y * newWidth] = lerp(bottom, top, sy - y0);
            }
        }
        tex.Resize(newWidth, newHeight);
        tex.SetPixels32(result);
        tex.Apply();
    }

    static Color32 lerp(Color32 a, Color32 b, float t)
    {
        // Adding 0.5 before the byte cast rounds to nearest instead of truncating.
        return new Color32((byte)(a.r + (b.r - a.r) * t + 0.5f), (byte)(a.g + (b.g - a.g) * t + 0.5f), (byte)(a.b + (b.b - a.b) * t + 0.5f), (byte)(a.a + (b.a - a.a) * t + 0.5f));
    }
}
