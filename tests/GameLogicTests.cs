using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The page's fill, undo, thumbnail, texture helpers and catalogue writer.
    /// </summary>
    public class GameLogicTests
    {
        static readonly Color32 Clear = new Color32(0, 0, 0, 0);
        static readonly Color32 Black = new Color32(0, 0, 0, 255);

        /// <summary>
        /// 8 x 8 line art: transparent, with a black line down column 3.
        /// </summary>
        static Texture2D Art()
        {
            var tex = new Texture2D(8, 8, TextureFormat.RGBA32, false);
            tex.SetPixels32(Columns(Clear, Clear));
            return tex;
        }

        /// <summary>
        /// The art's pixels with left of the line one colour and right of it another.
        /// </summary>
        static Color32[] Columns(Color32 left, Color32 right)
        {
            var colors = new Color32[64];
            for (int i = 0; i < 64; i++)
            {
                // i % 8 is the column x, since the 64 pixels are row-major with width 8: columns 0
                // to 2 take left, column 3 the line and columns 4 to 7 right, on every row.
                colors[i] = i % 8 < 3 ? left : i % 8 == 3 ? Black : right;
            }
            return colors;
        }

        [Fact]
        public void FillStaysInsideTheLinesRespectsTheLayerAndUndoes()
        {
            var tex = Art();
            var colors = tex.GetPixels32();
            // The layer marks which pixels a fill may change. Here that is every pixel off the
            // line, because the line's alpha of 255 fails the test against 250. Pixel 0, the
            // bottom-left corner, is then barred.
            var layer = new bool[64];
            for (int i = 0; i < 64; i++)
            {
                layer[i] = colors[i].a < 250;
            }
            layer[0] = false;

            // Filling from (1, 1) with red must stop at the line, skip the barred corner, and
            // update both the ref array and the texture. That is why expected[0] stays clear.
            TALTADORFloodFill.floodFill(tex, ref colors, 1, 1, Color.red, layer);
            var expected = Columns(Color.red, Clear);
            expected[0] = Clear;
            Assert.Equal(expected, colors);
            Assert.Equal(colors, tex.GetPixels32());

            // A null layer bounds the area by colour alone.
            TALTADORFloodFill.floodFill(tex, ref colors, 6, 6, new Color(0, 0, 1), null);
            expected = Columns(Color.red, new Color(0, 0, 1));
            expected[0] = Clear;
            Assert.Equal(expected, colors);

            // Undo: the same point filled again with the colour it had.
            TALTADORFloodFill.floodFill(tex, ref colors, 1, 1, (Color)Clear, layer);
            // Pixel 0 was clear already, so the left area comes back whole while the right keeps
            // its blue.
            Assert.Equal(Columns(Clear, new Color(0, 0, 1)), colors);
            Assert.Equal(colors, tex.GetPixels32());
        }

        [Fact]
        public void ThumbnailIsHalfSizeWithScaledColours()
        {
            var pixels = new Color32[64];
            for (int i = 0; i < 64; i++)
            {
                // Red grows by 32 per column and green by 32 per row, so any averaging shows up as
                // exact byte values.
                pixels[i] = new Color32((byte)(i % 8 * 32), (byte)(i / 8 * 32), 200, 255);
            }
            // The texture starts at 8 by 8 in another format, so Bilinear must resize it to 4 by 4
            // as well as fill it.
            var tex = new Texture2D(8, 8, TextureFormat.RGBAHalf, false);

            TextureScale.Bilinear(tex, pixels, 4, 4);

            Assert.Equal(4, tex.width);
            Assert.Equal(4, tex.height);
            var thumb = tex.GetPixels32();
            for (int i = 0; i < 16; i++)
            {
                // The expected values equal the mean of source columns 2x and 2x + 1 (and likewise
                // rows): for x = 1, (64 + 96) / 2 = 80 = 1 * 64 + 16. Blue and alpha are the same
                // everywhere, so they stay 200 and 255.
                Assert.Equal(new Color32((byte)(i % 4 * 64 + 16), (byte)(i / 4 * 64 + 16), 200, 255), thumb[i]);
            }
        }

        [Fact]
        public void TextureHelpersColourTheRightPixels()
        {
            Assert.False(TALTADORTextureExt.CompareColor(Color.red, Color.black));
            // A small difference such as 0.02 in red still counts as the same colour, while a full
            // difference does not.
            Assert.True(TALTADORTextureExt.CompareColor(new Color(0.02f, 0, 0), Color.black));

            var tex = Art();
            tex.FloodFillArea(1, 1, Color.red);
            Assert.Equal(Columns(Color.red, Clear), tex.GetPixels32());

            // Red is no border, so the red area takes the new colour.
            var colors = tex.GetPixels32();
            tex.FloodFillBorder(ref colors, 2, 7, new Color(0, 1, 0), Color.black);
            Assert.Equal(Columns(new Color(0, 1, 0), Clear), tex.GetPixels32());

            // Starting at (5, 2) in the right area, the scan fill with black as its border and no
            // layer turns the clear right side blue and leaves the green left side alone.
            tex.FloodFillScan(5, 2, new Color(0, 0, 1), Color.black, null);
            Assert.Equal(Columns(new Color(0, 1, 0), new Color(0, 0, 1)), tex.GetPixels32());
        }

        [Fact]
        public void SaveTemplateWritesIntoTheDataFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "GameLogicTests", Guid.NewGuid().ToString());
            EngineHost.Start(folder, "none");
            var data = new TALTADORDownloader.TALTADORImageGroups { VersionNumber = "7" };
            data.Groups.Add(new TALTADORDownloader.TALTADORImageGroup { GroupName = "Robots" });

            TALTADORDownloader.SaveTemplate("template.xml", data);

            // Reading the file back with the same serializer type shows that both the version
            // string and the nested group list survive the round trip.
            var serializer = new XmlSerializer(typeof(TALTADORDownloader.TALTADORImageGroups));
            using (var reader = File.OpenText(Path.Combine(folder, "template.xml")))
            {
                var loaded = (TALTADORDownloader.TALTADORImageGroups)serializer.Deserialize(reader);
                Assert.Equal("7", loaded.VersionNumber);
                Assert.Equal("Robots", loaded.Groups[0].GroupName);
            }
            Directory.Delete(folder, true);
        }
    }
}
