/*
 * Manages the image library. Start registers each collection's image names and the locked
 * collections, and Update then calls GenerateAllThumbs once per frame until every image has a
 * saved thumbnail. GeneratePreview and GenerateMyWork build scroll-panel buttons from saved
 * thumbnails. SetWorkingImage hands the chosen image, resumed from saved progress when that is
 * wide enough, to the fill handler and opens the editor. SaveProgress writes the edited texture
 * and its thumbnail back and flags the image as modified, which lists it under My Work. Everything
 * persists in PlayerPrefs as base64 PNG strings keyed Collection_Image plus suffixes such as
 * _Thumb, _w, _h and _Modified.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class TALTADORLibrary : MonoBehaviour
{

    public TALTADORFillHandler m_Filler;

    public GameObject m_PreviewButtomTemplate;
    public GameObject m_PreviewScrollPanel;
    public GameObject m_MyWorkScrollPanel;
    
    public GameObject m_WaitingScreen;
    public GameObject[] m_WaitingFlowLeaves;

    /// <summary>
    /// Maps each collection name to its image names; the name is also the resource folder under
    /// Art/ and the key prefix for every saved texture.
    /// </summary>
    Dictionary<string, List<string>> m_FilesList = new Dictionary<string, List<string>>();
    /// <summary>
    /// Collections whose images start locked; Standard is not added, so IsLocked never reports its
    /// images as locked.
    /// </summary>
    Dictionary<string, List<string>> m_LockedList = new Dictionary<string, List<string>>();    

    string m_CurrentCollection;
    string m_CurrentTextureName;

    /// <summary>
    /// Walks m_FilesList during thumbnail generation; GenerateAllThumbs advances it only when m_j
    /// is back at 0, one collection at a time.
    /// </summary>
    Dictionary<string, List<string>>.Enumerator m_Enumerator;

    /// <summary>
    /// True while the open image came from the My Work list; save keys then use
    /// m_MyWorkCollectionName instead of m_CurrentCollection, and the preview refresh targets the
    /// My Work panel.
    /// </summary>
    bool m_BackToMyWork = false;
    string m_MyWorkCollectionName;

    /// <summary>
    /// Set by SaveProgress so GenerateMyWork rebuilds its list instead of keeping the existing
    /// buttons.
    /// </summary>
    bool m_HasChanged = false;

    int m_i;
    /// <summary>
    /// Index of the next image inside the enumerator's current collection.
    /// </summary>
    int m_j = 0;

    /// <summary>
    /// Enabled in Start and cleared once the enumerator is exhausted; Update generates thumbnails
    /// only while it is set.
    /// </summary>
    bool m_StartGeneration = false;

    /// <summary>
    /// Floats, so the waiting-leaf index in GenerateAllThumbs is divided with fractions before it
    /// is truncated.
    /// </summary>
    float m_TotalThumbsCount = 0;
    float m_ThumbsGenerationCounter = 0;
    
    /// <summary>
    /// Name of a locked image the user tried to open, set just before the purchase screen is
    /// opened.
    /// </summary>
    [HideInInspector]
    public string m_SelectedImageName;


    public string CurrentTextureName
    {
        get
        {
            return m_CurrentTextureName;
        }
    }
    

    /// <summary>
    /// Maps the current collection to its pack id; Standard, or any other name, gives an empty
    /// string. GetGroupByID performs the reverse mapping.
    /// </summary>
    public string GetCurrentGroupProductID()
    {
        string progruct = string.Empty;

        switch (m_CurrentCollection)
        {
            case "Robots":
                progruct = "robots.pack";
                break;
            case "Animals":
                progruct = "animals.pack";
                break;
            case "Monsters":
                progruct = "monsters.pack";
                break;
            case "Mermaids":
                progruct = "mermaids.pack";
                break;
            case "Christmas":
                progruct = "christmas.pack";
                break;
        }

        return progruct;
    }

    public string GetGroupByID(string id)
    {
        string group = string.Empty;


        switch (id)
        {
            case "robots.pack":
                group = "Robots";
                break;
            case "animals.pack":
                group = "Animals";
                break;
            case "monsters.pack":
                group = "Monsters";
                break;
            case "mermaids.pack":
                group = "Mermaids";
                break;
            case "christmas.pack":
                group = "Christmas";
                break;
        }

        return group;
    }



    /// <summary>
    /// An image is locked only if some locked collection lists it and its _Unlocked key is not 99.
    /// The key uses the bare image name, so a name such as Monsters_M1_Modified matches no list and
    /// counts as unlocked.
    /// </summary>
    public bool IsLocked(string imageName)
    {
        foreach (var list in m_LockedList)
        {
            if (list.Value.Contains(imageName))
            {
                // GetInt reads a missing key as 0, so a listed image stays locked until
                // UnlockImage has run for it.
                if (PlayerPrefs.GetInt(imageName + "_Unlocked") == 99)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        return false;
    }


    /// <summary>
    /// Stores the unlock flag, saving to disk unless the caller batches saves. It also hides the
    /// lock overlay on the preview button named after the image when the preview panel holds one.
    /// Lookup errors are logged rather than thrown.
    /// </summary>
    public void UnlockImage(string imageName, bool savePrefs = true, bool removeLockImage = true)
    {
        PlayerPrefs.SetInt(imageName + "_Unlocked", 99);

        if (savePrefs)
        {
            PlayerPrefs.Save();
        }

        if (removeLockImage)
        {
            try
            {
                var img = m_PreviewScrollPanel.transform.FindChild(imageName);

                if (img != null)
                {
                    img.FindChild("Panel/LockImage").gameObject.SetActive(false);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }
    }

    /// <summary>
    /// Unlocks every image of the group for a pack id. An id that GetGroupByID does not map yields
    /// no matching key, so the dictionary indexer throws KeyNotFoundException.
    /// </summary>
    public void UnlockGroup(string groupId)
    {
        string group = GetGroupByID(groupId);
        var list = m_LockedList[group];

        foreach (var item in list)
        {
            // Saving is deferred to the single PlayerPrefs.Save after the loop.
            UnlockImage(item,false);
        }

        PlayerPrefs.Save();
    }


    /// <summary>
    /// Same batching as UnlockGroup, across every locked collection.
    /// </summary>
    public void UnlockAllGroups()
    {
        foreach (var list in m_LockedList)
        {
            foreach (var item in list.Value)
            {
                UnlockImage(item, false);
            }
        }

        PlayerPrefs.Save();
    }


    /// <summary>
    /// Every collection gets six images, so m_TotalThumbsCount ends at 36.
    /// </summary>
    void Start()
    {

        m_FilesList.Add("Standard", new List<string>() { "S1", "S2", "S3", "S4", "S5", "S6" });
        m_FilesList.Add("Monsters", new List<string>() { "M1", "M2", "M3", "M4", "M5", "M6" });
        m_FilesList.Add("Mermaids", new List<string>() { "Me1", "Me2", "Me3", "Me4", "Me5", "Me6" });
        m_FilesList.Add("Robots", new List<string>() { "R1", "R2", "R3", "R4", "R5", "R6" });
        m_FilesList.Add("Animals", new List<string>() { "A1", "A2", "A3", "A4", "A5", "A6" });
        m_FilesList.Add("Christmas", new List<string>() { "C1", "C2", "C3", "C4", "C5", "C6" });

        m_LockedList.Add("Monsters", new List<string>() { "M1", "M2", "M3", "M4", "M5", "M6" });
        m_LockedList.Add("Mermaids", new List<string>() { "Me1", "Me2", "Me3", "Me4", "Me5", "Me6" });
        m_LockedList.Add("Robots", new List<string>() { "R1", "R2", "R3", "R4", "R5", "R6" });
        m_LockedList.Add("Animals", new List<string>() { "A1", "A2", "A3", "A4", "A5", "A6" });
        m_LockedList.Add("Christmas", new List<string>() { "C1", "C2", "C3", "C4", "C5", "C6" });


        m_StartGeneration = true;

        foreach (var kvp in m_FilesList)
        {
            m_TotalThumbsCount += kvp.Value.Count;
        }

        // The enumerator starts before the first entry; the first MoveNext in GenerateAllThumbs,
        // taken because m_j is 0, moves it onto the first collection.
        m_Enumerator = m_FilesList.GetEnumerator();
    }
    

    /// <summary>
    /// Writes the full texture and a thumbnail flagged _Modified under the image's key, using the
    /// My Work collection name when the image was opened from My Work.
    /// </summary>
    public void SaveProgress(Texture2D tex)
    {
        string saveAs = m_CurrentCollection + "_" + m_CurrentTextureName;

        if (m_BackToMyWork)
        {
            saveAs = m_MyWorkCollectionName + "_" + m_CurrentTextureName;
        }
        else
        {
            // Only edits started from the preview side mark My Work as stale; an image opened from
            // My Work already has its _Modified key and its button.
            m_HasChanged = true;
        }

        SaveTexture(tex, saveAs);
        // Passing isModified as true sets the _Modified key that GenerateMyWork looks for.
        generateThumbnail(tex, saveAs, true);
    }

    /// <summary>
    /// Reloads the saved thumbnail of the current image into its button, in the preview or My Work
    /// panel according to m_BackToMyWork, so the button shows the latest SaveProgress result.
    /// </summary>
    public void ReGeneratePreview()
    {
        if (!m_BackToMyWork)
        {
            var go = m_PreviewScrollPanel.transform.FindChild(m_CurrentTextureName).FindChild("Panel/Image").gameObject;
            var sprite = go.GetComponent<Image>().sprite;
            string reGenSaveAs = m_CurrentCollection + "_" + sprite.name;
            var tex2D = LoadTexture(reGenSaveAs + "_Thumb");
            var spr = Sprite.Create(tex2D, new Rect(0, 0, tex2D.width, tex2D.height), new Vector2(tex2D.width / 2, tex2D.height / 2), 100, 1, SpriteMeshType.FullRect);
            spr.name = sprite.name;

            go.GetComponent<Image>().sprite = spr;

        }
        else
        {
            var myWorkGO = m_MyWorkScrollPanel.transform.FindChild(m_CurrentTextureName).FindChild("Panel/Image").gameObject;
            var myWorkSprite = myWorkGO.GetComponent<Image>().sprite;
            string myWorkSaveAs = m_MyWorkCollectionName + "_" + m_CurrentTextureName;
            var myWorkTex2D = LoadTexture(myWorkSaveAs + "_Thumb");
            var myWorkSpr = Sprite.Create(myWorkTex2D, new Rect(0, 0, myWorkTex2D.width, myWorkTex2D.height), new Vector2(myWorkTex2D.width / 2, myWorkTex2D.height / 2), 100, 1, SpriteMeshType.FullRect);
            // Keeping the old sprite name keeps the _Modified suffix that SetWorkingImage relies
            // on.
            myWorkSpr.name = myWorkSprite.name;

            myWorkGO.GetComponent<Image>().sprite = myWorkSpr;
        }
        
    }

    /// <summary>
    /// Rebuilds the My Work panel with a button for every image whose _Modified key exists, unless
    /// the panel already has buttons and m_HasChanged is false.
    /// </summary>
    public void GenerateMyWork()
    {
        if (m_MyWorkScrollPanel.transform.childCount > 0)
        {
            if (!m_HasChanged)
            {
                return;
            }
        }

        m_HasChanged = false;

        foreach (Transform child in m_MyWorkScrollPanel.transform)
        {
            // Destroy takes effect at the end of the frame, so the old buttons are still children
            // while the new ones are added.
            GameObject.Destroy(child.gameObject);
        }

        GC.Collect();
        Resources.UnloadUnusedAssets();

        int count = 0;
        foreach (var kvp in m_FilesList)
        {
            foreach (var s in kvp.Value)
            {
                if (PlayerPrefs.HasKey(kvp.Key + "_" + s + "_Modified"))
                {
                    GameObject newImg = Instantiate(m_PreviewButtomTemplate) as GameObject;
                    newImg.name = s;


                    GameObject imageObj = newImg.transform.FindChild("Panel/Image").gameObject;


                    string saveAs = kvp.Key + "_" + s;


                    var tex2D = LoadTexture(saveAs + "_Thumb");



                    var spr = Sprite.Create(tex2D, new Rect(0, 0, tex2D.width, tex2D.height), new Vector2(tex2D.width / 2, tex2D.height / 2), 100, 1, SpriteMeshType.FullRect);

                    // Names the sprite Collection_Image_Modified; SetWorkingImage splits this on
                    // '_' to recover both parts, so collection and image names must not contain
                    // underscores.
                    spr.name = kvp.Key + "_" + s + "_Modified";


                    imageObj.GetComponent<Image>().sprite = spr;

                    newImg.transform.SetParent(m_MyWorkScrollPanel.transform, false);
                    newImg.SetActive(true);

                    count++;
                }
            }
        }


        // Height is (cell height + 53) per item for count - 2 items, and none below 2 items, plus
        // 250; e.g. cells of 300 and 6 items give 353 * 4 + 250 = 1662.
        m_MyWorkScrollPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(m_MyWorkScrollPanel.GetComponent<RectTransform>().sizeDelta.x, (m_MyWorkScrollPanel.GetComponent<GridLayoutGroup>().cellSize.y + 53) * Mathf.Max(0, count - 2) + 250);
        // Stops any scroll momentum and jumps to the top, since a normalized vertical position of
        // 1 is the top.
        m_MyWorkScrollPanel.GetComponentInParent<ScrollRect>().velocity = Vector2.zero;
        m_MyWorkScrollPanel.GetComponentInParent<ScrollRect>().verticalNormalizedPosition = 1;
    }
    
    /// <summary>
    /// A thumbnail counts as present when its base64 key exists.
    /// </summary>
    private bool isThumbExists(string name)
    {
        return PlayerPrefs.HasKey(name + "_Thumb");
    }

    /// <summary>
    /// Makes a texture the size of the source and passes it, the source pixels and half the width
    /// and height to TextureScale.Bilinear. It saves the result under name_Thumb and destroys it
    /// immediately. With isModified, it first records name_Modified so the image appears in My
    /// Work.
    /// </summary>
    private void generateThumbnail(Texture2D tex, string name, bool isModified = false)
    {
        if (isModified)
        {
            PlayerPrefs.SetInt(name + "_Modified",1);
            PlayerPrefs.Save();
        }

        Texture2D newTex = new Texture2D(tex.width, tex.height, TextureFormat.RGBAHalf, false);

        var pixels = tex.GetPixels32();

        TextureScale.Bilinear(newTex, pixels, newTex.width / 2, newTex.height / 2);

        SaveTexture(newTex, name + "_Thumb");

        GameObject.DestroyImmediate(newTex);
        Resources.UnloadUnusedAssets();
    }


    /// <summary>
    /// Handles at most one image per call, so Update spreads the work across frames. When m_j is 0
    /// it moves to the next collection, and it ends the pass and hides the waiting screen once none
    /// remain. Otherwise it builds the thumbnail for image m_j if missing and advances m_j,
    /// wrapping to 0 after the collection's last image.
    /// </summary>
    public void GenerateAllThumbs()
    {
        try
        {
            if (m_j == 0 && !m_Enumerator.MoveNext())
            {
                m_StartGeneration = false;
                m_WaitingScreen.SetActive(false);
                return;
            }

            m_ThumbsGenerationCounter++;
            // Lights a waiting leaf in proportion to progress: with 36 images and 5 leaves, the
            // 18th gives 18*4/36 = 2, and the 36th gives index 4, the last leaf.
            int imgIndex = (int)(m_ThumbsGenerationCounter * (m_WaitingFlowLeaves.Length-1) / m_TotalThumbsCount);
            m_WaitingFlowLeaves[imgIndex].SetActive(true);

            string name = m_Enumerator.Current.Value[m_j];
            string folder = "Art/" + m_Enumerator.Current.Key + "/Small";

            // The waiting screen appears only when some thumbnail must actually be built, so a run
            // with every thumbnail already saved never shows it.
            if (!isThumbExists(m_Enumerator.Current.Key + "_" + name))
            {
                if (!m_WaitingScreen.activeSelf)
                {
                    m_WaitingScreen.SetActive(true);
                }

                var tex = Resources.Load<Texture2D>(folder + "/" + name);
                generateThumbnail(tex, m_Enumerator.Current.Key + "_" + tex.name);
            }

            if (m_j < m_Enumerator.Current.Value.Count - 1)
            {
                m_j++;
            }
            else
            {
                m_j = 0;
            }
        }
        catch (Exception Ex)
        {
            Debug.LogError(Ex.Message);

            if (Ex.InnerException != null)
            {
                Debug.LogError(Ex.InnerException.Message);
            }
        }
        finally
        {
            GC.Collect();
            Resources.UnloadUnusedAssets();
        }
    }


    /// <summary>
    /// Rebuilds the preview panel for a collection, or returns at once when that collection is
    /// already shown and the last image did not come from My Work. Each button gets the saved
    /// thumbnail and a lock overlay when IsLocked holds. An unknown collection name makes the
    /// m_FilesList indexer throw.
    /// </summary>
    public void GeneratePreview(string collectionName)
    {
        if (m_CurrentCollection != collectionName || m_BackToMyWork)
        {
            Clear();
            m_BackToMyWork = false;
        }
        else
        {
            return;
        }

        

        m_CurrentCollection = collectionName;

        var files = m_FilesList[m_CurrentCollection].ToArray();




        foreach (var file in files)
        {
            GameObject newImg = Instantiate(m_PreviewButtomTemplate) as GameObject;
            newImg.name = file;            

            GameObject imageObj = newImg.transform.FindChild("Panel/Image").gameObject;


            string saveAs = collectionName + "_" + file;


            GameObject lockImg = newImg.transform.FindChild("Panel/LockImage").gameObject;

            if (IsLocked(file))
            {
                lockImg.SetActive(true);                
            }

            var tex2D = LoadTexture(saveAs + "_Thumb");

            

            var spr = Sprite.Create(tex2D, new Rect(0, 0, tex2D.width, tex2D.height), new Vector2(tex2D.width / 2, tex2D.height / 2), 100, 1, SpriteMeshType.FullRect);

            spr.name = file;


            imageObj.GetComponent<Image>().sprite = spr;
            

            newImg.transform.SetParent(m_PreviewScrollPanel.transform, false);
            newImg.SetActive(true);
        }

        // Same sizing as My Work but without the clamp at zero; each collection holds six images,
        // so this is four rows of cell height plus 53, plus 250.
        m_PreviewScrollPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(m_PreviewScrollPanel.GetComponent<RectTransform>().sizeDelta.x, (m_PreviewScrollPanel.GetComponent<GridLayoutGroup>().cellSize.y + 53) * ((files.Length - 2)) + 250);
        m_PreviewScrollPanel.GetComponentInParent<ScrollRect>().velocity = Vector2.zero;
        m_PreviewScrollPanel.GetComponentInParent<ScrollRect>().verticalNormalizedPosition = 1;

        
    }

    /// <summary>
    /// Opens the clicked button's image for editing, but locked images go to the purchase screen
    /// instead. Names from My Work buttons carry _Modified, never match a locked list and so open
    /// directly. Otherwise the filler is cleared, the image name and collection are derived from
    /// the sprite name, and the filler gets a border built from the small artwork plus a starting
    /// texture.
    /// </summary>
    public void SetWorkingImage(GameObject sender)
    {
        var img = sender.transform.FindChild("Panel/Image").gameObject.GetComponent<Image>();

        var str = img.sprite.name.Replace("_Thumb", string.Empty);

        if (IsLocked(str))
        {
            m_SelectedImageName = str;
            ENKUIMainMenu.Instance.OpenPurchaseImage();
            return;
        }


        m_Filler.Clear();
        ENKUIMainMenu.Instance.ResetCamera();

        string collection = m_CurrentCollection;


        if (img.sprite.name.Contains("_Modified"))
        {
            // m_BackToMyWork stays set until GeneratePreview rebuilds a preview list; the plain
            // branch below does not clear it.
            m_BackToMyWork = true;

            // For example, Robots_R3_Modified splits into Robots, R3 and Modified.
            var s1 = img.sprite.name.Split('_');
            m_CurrentTextureName = s1[1];
            m_MyWorkCollectionName = collection = s1[0];
        }
        else
        {
            m_CurrentTextureName = img.sprite.name.Replace("_Thumb", string.Empty);
        }


        var tex = Resources.Load<Texture2D>("Art/" + collection + "/" + m_CurrentTextureName);


        string saveAs = collection + "_" + m_CurrentTextureName;

        var savedTex = LoadTexture(saveAs);
        var texAgainstSmall = Resources.Load<Texture2D>("Art/" + collection + "/Small/" + m_CurrentTextureName);

        // A saved texture wider than 256 pixels is resumed as the starting picture; otherwise the
        // small artwork is used. The full-size art is the second argument in both cases.
        if (savedTex.width > 256)
        {            
            m_Filler.generateBorder(texAgainstSmall);
            m_Filler.SetTexture(savedTex, tex, "Art/" + collection + "/Small/" + m_CurrentTextureName);
        }
        else
        {
            m_Filler.generateBorder(texAgainstSmall);
            m_Filler.SetTexture(texAgainstSmall, tex, "Art/" + collection + "/Small/" + m_CurrentTextureName);
        }


        ENKUIMainMenu.Instance.OpenEditor();

        TALTADORAnalytics.LogStartColoringImage(m_CurrentTextureName);
    }

    /// <summary>
    /// Destroys preview buttons only; My Work buttons are removed in GenerateMyWork.
    /// </summary>
    public void Clear()
    {
        foreach (Transform child in m_PreviewScrollPanel.transform)
        {
            GameObject.Destroy(child.gameObject);
        }

        GC.Collect();
        Resources.UnloadUnusedAssets();
    }


    /// <summary>
    /// PNG-encodes the texture, stores it as a base64 string with width and height keys, and saves
    /// straight away.
    /// </summary>
    void SaveTexture(Texture2D tex, string saveAs)
    {
        byte[] bytes = tex.EncodeToPNG();
        string base64 = Convert.ToBase64String(bytes);

        PlayerPrefs.SetString(saveAs, base64);
        PlayerPrefs.SetInt(saveAs + "_w", tex.width);
        PlayerPrefs.SetInt(saveAs + "_h", tex.height);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Reverses SaveTexture. LoadImage resizes the texture to the decoded PNG, so w and h only set
    /// its size before decoding.
    /// </summary>
    Texture2D LoadTexture(string savedImageName)
    {
        string base64 = PlayerPrefs.GetString(savedImageName);

        int w = PlayerPrefs.GetInt(savedImageName + "_w");
        int h = PlayerPrefs.GetInt(savedImageName + "_h");

        byte[] data = Convert.FromBase64String(base64);

        Texture2D generatedTex = new Texture2D(w, h);
        generatedTex.LoadImage(data);

        return generatedTex;
    }

    /// <summary>
    /// Drives the frame-by-frame thumbnail pass started in Start.
    /// </summary>
    void Update()
    {
        if (m_StartGeneration)
        {
            GenerateAllThumbs();
        }
    }
}
