// Stand-in for the Unity engine (not Unity itself): textures with real pixels, PNG and JPEG
// through StbImageSharp and StbImageWriteSharp, sprites, and the camera, renderers and raycasts
// onto quads that the game's page uses. Nothing is drawn.
using System;
using System.IO;
using System.Linq;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGBA32,
        RGBAHalf
    }

    public enum SpriteMeshType
    {
        FullRect
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    /// <summary>
    /// Pixels are kept row-major from the bottom row, as GetPixels32 gives them.
    /// </summary>
    public class Texture2D : Texture
    {
        Color32[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            Resize(width, height);
        }

        public bool Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_Pixels = new Color32[width * height];
            return true;
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])m_Pixels.Clone();
        }

        public void SetPixels32(Color32[] colors)
        {
            Array.Copy(colors, m_Pixels, m_Pixels.Length);
        }

        public Color[] GetPixels()
        {
            return m_Pixels.Select(c => (Color)c).ToArray();
        }

        public void SetPixels(Color[] colors)
        {
            SetPixels32(colors.Select(c => (Color32)c).ToArray());
        }

        public void Apply()
        {
        }

        public byte[] EncodeToPNG()
        {
            var stream = new MemoryStream();
            new ImageWriter().WritePng(FileBytes(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }

        public byte[] EncodeToJPG(int quality)
        {
            var stream = new MemoryStream();
            new ImageWriter().WriteJpg(FileBytes(), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, quality);
            return stream.ToArray();
        }

        /// <summary>
        /// Takes the size and pixels of a PNG or JPEG; false, with the texture untouched, for empty
        /// or unreadable data.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            Resize(image.Width, image.Height);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int i = ((height - 1 - y) * width + x) * 4;
                    m_Pixels[x + y * width] = new Color32(image.Data[i], image.Data[i + 1], image.Data[i + 2], image.Data[i + 3]);
                }
            }
            return true;
        }

        /// <summary>
        /// RGBA bytes with the top row first, as image files store them.
        /// </summary>
        byte[] FileBytes()
        {
            var data = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color32 c = m_Pixels[x + (height - 1 - y) * width];
                    int i = (y * width + x) * 4;
                    data[i] = c.r;
                    data[i + 1] = c.g;
                    data[i + 2] = c.b;
                    data[i + 3] = c.a;
                }
            }
            return data;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture };
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
        {
            return new Sprite { texture = texture };
        }
    }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class Renderer : Component
    {
        Material m_Material = new Material();

        public Material sharedMaterial
        {
            get { return m_Material; }
        }

        public Material material
        {
            get { return m_Material; }
        }
    }

    public class Collider : Component
    {
    }

    /// <summary>
    /// A quad in the XY plane, centred on its object's position and as big as its localScale.
    /// </summary>
    public class MeshCollider : Collider
    {
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector2 textureCoord;
        public float distance;
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest active quad that the ray crosses, with the point's texture coordinate from
        /// the quad's bottom left.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit { distance = float.MaxValue };
            foreach (var go in EngineHost.m_Objects.Where(o => o.activeInHierarchy))
            {
                var collider = go.GetComponent<MeshCollider>();
                Vector3 p = go.transform.position;
                Vector3 s = go.transform.localScale;
                float t = ray.direction.z == 0 ? -1 : (p.z - ray.origin.z) / ray.direction.z;
                Vector3 at = ray.origin + ray.direction * t;
                float u = (at.x - p.x) / s.x + 0.5f;
                float v = (at.y - p.y) / s.y + 0.5f;
                if (collider != null && t >= 0 && t < hit.distance && u >= 0 && u < 1 && v >= 0 && v < 1)
                {
                    hit = new RaycastHit { collider = collider, textureCoord = new Vector2(u, v), distance = t };
                }
            }
            return hit.collider != null;
        }
    }

    public class Camera : Component
    {
        public float orthographicSize = 5;

        /// <summary>
        /// The first active camera of the scene.
        /// </summary>
        public static Camera main
        {
            get { return EngineHost.m_Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null); }
        }

        /// <summary>
        /// An orthographic view looking along +z, orthographicSize high on each side of the centre.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float aspect = (float)Screen.width / Screen.height;
            Vector3 centre = transform.position;
            float x = centre.x + (position.x / Screen.width - 0.5f) * 2 * orthographicSize * aspect;
            float y = centre.y + (position.y / Screen.height - 0.5f) * 2 * orthographicSize;
            return new Ray { origin = new Vector3(x, y, centre.z), direction = new Vector3(0, 0, 1) };
        }
    }
}
