/*
 * Pixel flood fills for Texture2D. FloodFillArea and FloodFillBorder share a queue-driven scanline
 * loop: each dequeued point is filled rightward, then leftward, along its row until a stopping
 * pixel, and every filled pixel queues its fillable neighbours above and below. FloodFillArea
 * stops at any colour not exactly equal to the start pixel's, FloodFillBorder stops at pixels near
 * a border colour, and FloodFillScan hands the work to TextureUtil. Each writes the pixel array
 * back with SetPixels or SetPixels32 but does not call Apply, so the caller must.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public static class TALTADORTextureExt
{
    /// <summary>
    /// Coordinates are stored as shorts; the int constructor truncates, so values above 32767 wrap.
    /// </summary>
    public struct Point
    {
        public short x, y;

        public Point(short aX, short aY)
        {
            x = aX;
            y = aY;
        }
        public Point(int aX, int aY) : this((short)aX, (short)aY) { }
    }

    public static void FloodFillArea(this Texture2D aTex, int aX, int aY, Color aFillColor)
    {
        int w = aTex.width;
        int h = aTex.height;
        var colors = aTex.GetPixels();
        // Pixels are row-major from the bottom row: (3, 2) in a 10-pixel-wide texture is index 23.
        var referenceColor = colors[aX + aY * w];

        var nodes = new Queue<Point>();
        nodes.Enqueue(new Point(aX, aY));
        while (nodes.Count > 0)
        {
            var current = nodes.Dequeue();
            for (var i = current.x; i < w; i++)
            {
                var C = colors[i + current.y * w];
                // Stops at a different colour or an already-filled pixel. When the fill colour
                // equals the reference colour nothing is ever filled, which keeps the loop finite.
                if (C != referenceColor || C == aFillColor)
                    break;
                colors[i + current.y * w] = aFillColor;
                if (current.y + 1 < h)
                {
                    C = colors[i + current.y * w + w];
                    if (C == referenceColor && C != aFillColor)
                        nodes.Enqueue(new Point(i, current.y + 1));
                }
                if (current.y - 1 >= 0)
                {
                    C = colors[i + current.y * w - w];
                    if (C == referenceColor && C != aFillColor)
                        nodes.Enqueue(new Point(i, current.y - 1));
                }
            }
            // Starts one pixel to the left because the rightward pass already filled the point
            // itself.
            for (var i = current.x - 1; i >= 0; i--)
            {
                var C = colors[i + current.y * w];
                if (C != referenceColor || C == aFillColor)
                    break;
                colors[i + current.y * w] = aFillColor;
                if (current.y + 1 < h)
                {
                    C = colors[i + current.y * w + w];
                    if (C == referenceColor && C != aFillColor)
                        nodes.Enqueue(new Point(i, current.y + 1));
                }
                if (current.y - 1 >= 0)
                {
                    C = colors[i + current.y * w - w];
                    if (C == referenceColor && C != aFillColor)
                        nodes.Enqueue(new Point(i, current.y - 1));
                }
            }
        }
        aTex.SetPixels(colors);
    }

    /// <summary>
    /// Treats colours as equal when red, green, blue and alpha each differ by less than 0.05.
    /// </summary>
    public static bool CompareColor(Color a, Color b)
    {
        // With 0.05, channels of 0.97 and 1.0 count as equal, while 0.94 and 1.0 do not.
        float TH = 0.05f;

        if (Mathf.Abs(a[0] - b[0]) < TH && Mathf.Abs(a[1] - b[1]) < TH && Mathf.Abs(a[2] - b[2]) < TH && Mathf.Abs(a[3] - b[3]) < TH)
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// Reads pixels as Color32, lets TextureUtil.floodFillLineGetRegion fill them in place by ref
    /// using persistentLayer, then writes them back.
    /// </summary>
    public static void FloodFillScan(this Texture2D tex, int aX, int aY, Color aFillColor, Color aBorderColor, bool[] persistentLayer)
    {
        var colors = tex.GetPixels32();

        TextureUtil.floodFillLineGetRegion(new IntVector2(aX, aY), ref colors, persistentLayer, tex.width, tex.height, aFillColor);

        tex.SetPixels32(colors);
    }

    /// <summary>
    /// Fills outward from the start until pixels near refCol; visited marks filled pixels, so
    /// each is filled once even when the fill looks like the border.
    /// </summary>
    public static void FloodFillBorder(this Texture2D aTex, ref Color32[] colors, int aX, int aY, Color aFillColor, Color refCol)
    {
        int w = aTex.width;
        int h = aTex.height;
        // One byte per pixel, so colors must hold width*height entries for the indices to line up.
        // Because colors is passed by ref and edited in place, the caller's array also ends up
        // holding the filled pixels.
        byte[] visited = new byte[colors.Length];

        var nodes = new Queue<Point>();

        nodes.Enqueue(new Point(aX, aY));
        while (nodes.Count > 0)
        {
            var current = nodes.Dequeue();
            for (var i = current.x; i < w; i++)
            {
                if (visited[i + current.y * w] > 0 || CompareColor(colors[i + current.y * w], refCol))
                    break;

                colors[i + current.y * w] = aFillColor;
                visited[i + current.y * w] = 1;

                if (current.y + 1 < h)
                {
                    if (visited[i + current.y * w + w] == 0 && !CompareColor(colors[i + current.y * w + w], refCol))
                        nodes.Enqueue(new Point(i, current.y + 1));
                }
                if (current.y - 1 >= 0)
                {
                    if (visited[i + current.y * w - w] == 0 && !CompareColor(colors[i + current.y * w - w], refCol))
                        nodes.Enqueue(new Point(i, current.y - 1));
                }
            }

            for (var i = current.x - 1; i >= 0; i--)
            {
                if (visited[i + current.y * w] > 0 || CompareColor(colors[i + current.y * w], refCol))
                    break;

                colors[i + current.y * w] = aFillColor;
                visited[i + current.y * w] = 1;

                if (current.y + 1 < h)
                {
                    if (visited[i + current.y * w + w] == 0 && !CompareColor(colors[i + current.y * w + w], refCol))
                        nodes.Enqueue(new Point(i, current.y + 1));
                }
                if (current.y - 1 >= 0)
                {
                    if (visited[i + current.y * w - w] == 0 && !CompareColor(colors[i + current.y * w - w], refCol))
                        nodes.Enqueue(new Point(i, current.y - 1));
                }
            }
        }

        aTex.SetPixels32(colors);
    }

}
