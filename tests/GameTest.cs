using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Tests
{
    /// <summary>
    /// Starts the game through the start's scenes on a data folder of the test's own, and puts back
    /// any art that the test drew.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string m_Folder = Path.Combine(Path.GetTempPath(), "colouring-test-" + Guid.NewGuid().ToString("N"));
        readonly Dictionary<string, byte[]> m_Art = new Dictionary<string, byte[]>();

        /// <summary>
        /// Builds the splash scene and runs the 7 frames after which the main scene is built but
        /// not yet started.
        /// </summary>
        protected void Boot()
        {
            Scenes.Register();
            EngineHost.Start(m_Folder, "splash");
            EngineHost.RunFrames(7);
        }

        protected string Do(params string[] commands)
        {
            return string.Concat(commands.Select(Player.Do));
        }

        protected static GameObject Find(string name)
        {
            return EngineHost.Objects.First(o => o.name == name);
        }

        protected static bool Active(string name)
        {
            return Find(name).activeInHierarchy;
        }

        protected static bool Logged(string text)
        {
            return EngineHost.Log.Any(line => line.Contains(text));
        }

        protected static T Get<T>(string name)
        {
            return Find(name).GetComponent<T>();
        }

        /// <summary>
        /// The page's pixel at texel (x, y).
        /// </summary>
        protected static Color32 Page(int x, int y)
        {
            return Pixel((Texture2D)Get<Renderer>("Page").material.mainTexture, x, y);
        }

        protected static Color32 Pixel(Texture2D tex, int x, int y)
        {
            return tex.GetPixels32()[x + y * tex.width];
        }

        /// <summary>
        /// Line art for a picture, big and small: transparent, a black square of lines from texel 128
        /// to 383 and 4 texels thick, and a half transparent strip over the 64 leftmost columns.
        /// </summary>
        protected void DrawArt(string collection, string picture)
        {
            var tex = new Texture2D(512, 512);
            var pixels = new Color32[512 * 512];
            for (int y = 0; y < 512; y++)
            {
                for (int x = 0; x < 512; x++)
                {
                    bool line = Math.Max(Math.Abs(x - 255.5), Math.Abs(y - 255.5)) is > 124 and < 128.5;
                    pixels[x + y * 512] = line ? new Color32(0, 0, 0, 255) : new Color32(0, 0, 0, (byte)(x < 64 ? 128 : 0));
                }
            }
            tex.SetPixels32(pixels);
            foreach (string path in new[] { "", "Small/" })
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", "Art", collection, path + picture + ".png");
                m_Art[file] = File.ReadAllBytes(file);
                File.WriteAllBytes(file, tex.EncodeToPNG());
            }
        }

        public void Dispose()
        {
            foreach (var art in m_Art)
            {
                File.WriteAllBytes(art.Key, art.Value);
            }
            Directory.Delete(m_Folder, true);
        }
    }
}
