/*
 * Lets the player flood-fill regions of a coloring page by tapping it, keeping the working pixels
 * in a Color32 cache that mirrors a writable copy of the page texture. SetTexture copies the
 * source page into m_Tex and the cache, then briefly blocks taps through a coroutine. OnTap
 * raycasts the tap onto the mesh, turns UV into pixel coordinates, pushes the old color onto an
 * undo stack and runs the flood fill with the border mask built by generateBorder. SaveToJPG
 * flattens translucent pixels to white, writes a JPG, raises OnShareFile and opens an Android
 * share intent, while Clear and SaveCurrentProgress release the textures.
 */
using Lean;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TALTADORFillHandler : MonoBehaviour
{
    public TALTADORLibrary m_Library;
    public static event System.Action<string> OnShareFile;

    private Texture2D m_Tex;
    private Texture2D m_CurrentImage;
    private Texture2D m_CurrentLargeImage;
    public Renderer LargeImage;
    /// <summary>
    /// One flag per border pixel, true where its alpha is below 250; it stays null when no border
    /// was given and is passed unchanged to every flood fill.
    /// </summary>
    private bool[] m_PersistentLayer;
    /// <summary>
    /// Row-major pixel cache matching m_Tex. OnTap reads the seed color from it and the flood fill
    /// gets it by ref, so it must stay in step with m_Tex; it is null after Clear.
    /// </summary>
    private Color32[] colors;
    /// <summary>
    /// Makes OnTap ignore taps from SetTexture until waitToAllow clears it 0.1 seconds later.
    /// </summary>
    private bool m_Pause;

    private Color m_FillColor = Color.red;
    private Vector2 pos = Vector2.zero;


    public void SetFillColor(Color pColor)
    {
        m_FillColor = pColor;
    }

    Texture2D getOpaqueCurrentImage()
    {
        Texture2D tempBack = new Texture2D(m_Tex.width, m_Tex.height);
        Color32[] opaqueColors = new Color32[colors.Length];
        // The flattening works on a copy, so the live colors cache keeps its transparency.
        colors.CopyTo(opaqueColors, 0);
        for (int i = 0; i < opaqueColors.Length; i++)
        {
            // JPG keeps no alpha, so every pixel with alpha below 250 is written as opaque white
            // instead.
            if (opaqueColors[i].a < 250)
            {
                opaqueColors[i] = Color.white;
            }

        }
        tempBack.SetPixels32(opaqueColors);
        tempBack.Apply();
        return tempBack;
    }
    void shareImage(string path)
    {
        // In the editor nothing is sent. On a device an ACTION_SEND intent carrying the file URI,
        // text and subject is started from Unity's current activity, and the share is logged with
        // the current texture name.
        if (!Application.isEditor)
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + path);            
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"),uriObject);

            // Text sharing
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), "#ArtTherapy");

            // Title
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "#Art");

            intentObject.Call<AndroidJavaObject>("setType", "image/jpeg");
            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call("startActivity", intentObject);

            TALTADORAnalytics.LogShareImage(ENKUIMainMenu.Instance.m_Library.CurrentTextureName);
           

        }
    }

    public void SaveToJPG()
    {
        Texture2D temp = getOpaqueCurrentImage();

        byte[] bytes = temp.EncodeToJPG(100);
        // The name is fixed, so each save overwrites the previous temp.jpg.
        string path = System.IO.Path.Combine(Application.persistentDataPath, "temp.jpg");
        using (var stream = System.IO.File.Open(path, System.IO.FileMode.Create))
        {
            using (var binary = new System.IO.BinaryWriter(stream))
            {
                binary.Write(bytes);
            }
        }
        if (OnShareFile != null)
        {
            OnShareFile(path);
        }
        shareImage(path);

        Destroy(temp);
       
    }

    public void Clear()
    {
        // After this m_Tex is destroyed and colors is null, so SetTexture must run before the next
        // tap reaches OnTap.
        Destroy(m_Tex);
        m_CurrentImage = null;
        m_CurrentLargeImage = null;
        m_UndoList.Clear();
        LargeImage.sharedMaterial.mainTexture = null;
        colors = null;
        GetComponent<Renderer>().sharedMaterial.mainTexture = null;
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// generates the list of boolean on the border layer, if any borders is found.
    /// </summary>
    /// <param name="persistentBorder"></param>
    public void generateBorder(Texture2D persistentBorder)
    {
        m_PersistentLayer = null;
        System.GC.Collect();
        if (persistentBorder != null)
        {
            int length = persistentBorder.width * persistentBorder.height;
            Color32[] layer = persistentBorder.GetPixels32();
            m_PersistentLayer = new bool[length];
            for (int i = 0; i < m_PersistentLayer.Length; i++)
            {
                // Example: a border pixel with alpha 255 gives false, and one with alpha 0 gives
                // true.
                m_PersistentLayer[i] = layer[i].a < 250;

            }
        }
    }
    /// <summary>
    /// Resets the image as a new one. It works like clear
    /// </summary>
    public void ResetImage()
    {
        // The undo seeds refer to the old pixels, so the stack is emptied before the page is
        // reloaded.
        m_UndoList.Clear();
        colors = new Color32[1];
        // Reloads the page from Resources by the name stored in SetTexture, so that name must
        // match a Sprite resource.
        Sprite tempSprite = Resources.Load<Sprite>(m_CurrentFileName);
        m_Tex = new Texture2D(tempSprite.texture.width, tempSprite.texture.height, TextureFormat.RGBA32, false);
        m_Tex.SetPixels32(tempSprite.texture.GetPixels32());
        m_Tex.Apply();
        colors = m_Tex.GetPixels32();
        LargeImage.sharedMaterial.mainTexture = m_CurrentLargeImage;
        GetComponent<Renderer>().sharedMaterial.mainTexture = m_Tex;       
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// performs an undo operation on the FloodFill
    /// </summary>
    public void Undo()
    {
        // Undo reruns the flood fill at the recorded seed with the recorded color. It does not
        // restore saved pixels, so it refills whatever region is now connected to that seed.
        if (m_UndoList.Count > 0)
        {
            UndoData tempData = m_UndoList.Pop();
            if (tempData == null)
                return;
            Texture2D Texture = (Texture2D)GetComponent<Renderer>().material.mainTexture;
            Vector2 texCoord = tempData.m_TexCoord;
            TALTADORFloodFill.floodFill(Texture, ref colors, (int)texCoord.x, (int)texCoord.y, tempData.m_Color, m_PersistentLayer);
            Texture.Apply();
        }
    }

    Stack<UndoData> m_UndoList = new Stack<UndoData>();


    // Use this for initialization
    void Start()
    {
        LeanTouch.OnFingerTap += OnTap;
    }


    void OnTap(LeanFinger finger)
    {
        if (ENKUIMainMenu.Instance.Pause || m_Pause)
            return;

        if (LeanTouch.Fingers.Count > 1)
        {
            return;
        }
        if (finger.Up) // adjust for lenovo tablet
        {
            // Taps in bands at the top and bottom edges are ignored, with sizes scaled from an
            // 800-pixel reference height. For example, at Screen.height 1600, taps with y below
            // 120 or above 1400 are dropped.
            if (finger.ScreenPosition.y < (60d* Screen.height / 800d) || finger.ScreenPosition.y > (Screen.height - (100* Screen.height / 800f)))
            {
                return; // this is an alt-tab, i.e no fill for that
            }
            RaycastHit hit;
            if (!Physics.Raycast(Camera.main.ScreenPointToRay(finger.ScreenPosition), out hit))
                return;
            Renderer theObj = hit.collider.GetComponent<Renderer>();
            MeshCollider meshCollider = hit.collider as MeshCollider;

            if (theObj == null || theObj.sharedMaterial == null || theObj.sharedMaterial.mainTexture == null || meshCollider == null)
                return;

            Texture2D Texture = (Texture2D)theObj.material.mainTexture;
            Vector2 texCoord = hit.textureCoord;
            // UV times texture size gives pixel coordinates. UV (0.5, 0.25) on a 512x512 texture
            // gives (256, 128), which is index 256 + 128*512 = 65792 in colors. The row stride
            // comes from m_Tex.width.
            texCoord.x *= Texture.width;
            texCoord.y *= Texture.height;
            Color pixelColor = colors[(int)texCoord.x + (int)texCoord.y * m_Tex.width];
            // Seeds that are partly transparent, already the fill color, or black are skipped.
            // Fully transparent and other opaque pixels can be filled.
            if ((pixelColor.a < 1f && pixelColor.a > 0f) || pixelColor == m_FillColor || pixelColor == Color.black) // pixel is not an empty one
                return;
            // The entry is pushed before the fill so that it keeps the seed's color from before
            // the change.
            m_UndoList.Push(new UndoData(pixelColor, texCoord));
            // fill the area
            TALTADORFloodFill.floodFill(m_Tex, ref colors, (int)texCoord.x, (int)texCoord.y, m_FillColor, m_PersistentLayer);
            Texture.Apply();
        }
    }

    /// <summary>
    /// this class just holds texture coordinate and the before colors during fill in the floodfill method.
    /// Internal use only.
    /// </summary>
    class UndoData
    {
        /// <summary>
        /// The seed pixel's color before the fill; Undo fills with it.
        /// </summary>
        public Color m_Color;
        public Vector2 m_TexCoord;
        public UndoData(Color color, Vector2 texCoord)
        {
            m_Color = color;
            m_TexCoord = texCoord;
        }
    }

    private string m_CurrentFileName;

    /// <summary>
    /// Assign the current textures to the colorumg page for coloring.
    /// </summary>
    /// <param name="smallImage"></param>
    /// <param name="largeImage"></param>
    /// <param name="fileName"></param>
    public void SetTexture(Texture2D smallImage, Texture2D largeImage, string fileName)
    {
        m_CurrentImage = smallImage;
        m_CurrentLargeImage = largeImage;
        m_CurrentFileName = fileName;
        // Fills write to this RGBA32 copy, so the pixels of m_CurrentImage are not changed by
        // painting.
        m_Tex = new Texture2D(m_CurrentImage.width, m_CurrentImage.height, TextureFormat.RGBA32, false);
        m_Tex.SetPixels32(m_CurrentImage.GetPixels32());
        m_Tex.Apply();
        LargeImage.sharedMaterial.mainTexture = m_CurrentLargeImage;
        colors = m_Tex.GetPixels32();
        GetComponent<Renderer>().sharedMaterial.mainTexture = m_Tex;
        m_Pause = true;
        StartCoroutine("waitToAllow");     
    }

    /// <summary>
    /// Saves the current progess of the coloring page by saving it to persistnece.
    /// </summary>
    public void SaveCurrentProgress()
    {       
        // Progress must be saved before Clear, because Clear destroys m_Tex.
        m_Library.SaveProgress(m_Tex);
        this.Clear();
    }

    private IEnumerator waitToAllow()
    {
        yield return new WaitForSeconds(0.1f);
        m_Pause = false;
    }

    // Update is called once per frame
    void Update()
    {
    }





}
