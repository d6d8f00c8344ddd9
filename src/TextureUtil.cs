using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pixel position in a texture.
/// </summary>
public struct IntVector2
{
    public int x;
    public int y;

    public IntVector2(int aX, int aY)
    {
        x = aX;
        y = aY;
    }
}

public static class TextureUtil
{
    /// <summary>
    /// Scanline fill of the 4-connected area holding exactly the start pixel's colour. With a layer,
    /// only pixels whose entry is true belong to the area.
    /// </summary>
    public static void floodFillLineGetRegion(IntVector2 start, ref Color32[] colors, bool[] persistentLayer, int width, int height, Color fill)
    {
        Color32 reference = colors[start.x + start.y * width];
        Color32 fillColor = fill;
        // Filled pixels leave the area, so a fill with the area's own colour would never end.
        if (isSame(reference, fillColor))
            return;

        var spans = new Stack<IntVector2>();
        spans.Push(start);
        while (spans.Count > 0)
        {
            IntVector2 current = spans.Pop();
            int row = current.y * width;
            if (!isInside(colors, persistentLayer, current.x + row, reference))
                continue;

            int left = current.x;
            while (left > 0 && isInside(colors, persistentLayer, left - 1 + row, reference))
                left--;
            int right = current.x;
            while (right < width - 1 && isInside(colors, persistentLayer, right + 1 + row, reference))
                right++;

            for (int i = left; i <= right; i++)
            {
                colors[i + row] = fillColor;
            }
            // One seed for each run of area pixels in the rows above and below the span.
            for (int y = current.y - 1; y <= current.y + 1; y += 2)
            {
                if (y < 0 || y >= height)
                    continue;
                bool inRun = false;
                for (int i = left; i <= right; i++)
                {
                    bool inside = isInside(colors, persistentLayer, i + y * width, reference);
                    if (inside && !inRun)
                        spans.Push(new IntVector2(i, y));
                    inRun = inside;
                }
            }
        }
    }

    static bool isInside(Color32[] colors, bool[] persistentLayer, int index, Color32 reference)
    {
        return isSame(colors[index], reference) && (persistentLayer == null || persistentLayer[index]);
    }

    static bool isSame(Color32 a, Color32 b)
    {
        return a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a;
    }
}
