/*
 * Drives the main menu: it routes tab toggles, the Escape key, purchase buttons and rewarded-video
 * buttons to panels, UnityEvents and the in-app purchase singleton. Start subscribes to the
 * purchase and video completion events, and those handlers unlock images, groups or palettes
 * through m_Library and write palette unlocks to PlayerPrefs. m_SelectedColorPaletteButton is
 * shared by OnPurchaseColorsClick, the palette video button and the video completion handler, so a
 * palette button click has to come before the other two. The class also keeps a three-slot
 * recent-colour history, and Pause reports whether a modal panel is open or painting is not on
 * screen.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ENKUIMainMenu : MonoBehaviour
{
    public static event Action OnUnityLoaded;
    /// <summary>
    /// True while the colours panel or the reset panel is open, or whenever the painting panel is
    /// hidden, so on the library screen Pause is always true.
    /// </summary>
    public bool Pause
    {
        get
        {
            return m_ColorsPanel.activeSelf || m_ResetPanel.activeSelf || !m_PaintingPanel.activeSelf;
        }
    }
    public TALTADORLibrary m_Library;
    public GameObject m_PurchaseImagePanel;

    public Button m_WatchVideoButton;
    public GameObject m_PaintingPanel;
    public GameObject m_ColorsPanel;
    public GameObject[] m_ColorHistory;
    public GameObject m_ResetPanel;

    public TALTADORFillHandler m_FillHandler;

    public Toggle m_LibraryToggle;
    public Toggle m_MyWorkToggle;
    public Toggle m_InfoToggle;

    public UnityEvent m_OnToggleLibraryEvent;
    public UnityEvent m_OnToggleMyWorkEvent;
    public UnityEvent m_OnToggleInfoEvent;
    public UnityEvent m_OnOpenPurchaseImageEvent;
    public UnityEvent m_OnOpenEditorEvent;
    public Button m_HomeButton;

    public GameObject m_PreviewPanel;

    public GameObject m_PurchaseColorsPanel;
    public GameObject[] PurchaseColorsButtons;
    public Text m_PalettePriceText;

    public Text m_UnlockAllGroupsPrice;
    public Text m_UnlockGroupPrice;

    public GameObject m_ExitPanel;

    /// <summary>
    /// Set by OnPurchaseColorsClick and read by the palette video button and the video completion
    /// handler; it stays null until a palette purchase button has been clicked.
    /// </summary>
    private GameObject m_SelectedColorPaletteButton;
    /// <summary>
    /// Assigned in Awake, so other components can read it from their Start; if several instances
    /// exist, the last one to wake is kept.
    /// </summary>
    public static ENKUIMainMenu Instance
    {
        get;
        private set;
    }

    void Awake()
    {
        Instance = this;
    }

    public void OpenLink(string link)
    {
        Application.OpenURL(link);
    }

    public void OnVideoAdIsReady()
    {
        m_WatchVideoButton.interactable = true;
    }

    public void OnVideoAdError()
    {
        m_WatchVideoButton.interactable = false;
    }

    public void OnPurchaseGroup()
    {
        m_PurchaseImagePanel.SetActive(false);
        // The product ID comes from the library's current group; the outcome arrives later through
        // Instance_OnPurchaseCompletedEvent.
        TALTADORInAppPurchase.Purchase(m_Library.GetCurrentGroupProductID());
    }

    public void OnPurchaseAllGroups()
    {
        m_PurchaseImagePanel.SetActive(false);
        TALTADORInAppPurchase.Purchase("unlock.all.packs");
    }

    public void OnWatchVideoButtonClicked()
    {
        m_PurchaseImagePanel.SetActive(false);

        // The selected image name is the reward key; the completion handler treats any key without
        // "ColorPanelHolder" as an image name and unlocks it.
        TALTADORInAppPurchase.Instance.OnWatchVideoEvent?.Invoke(m_Library.m_SelectedImageName);
    }

    public void OnUnlockSinglePaletteByVideoButtonClicked()
    {
        if (m_SelectedColorPaletteButton != null)
        {
            m_PurchaseColorsPanel.SetActive(false);

            // The reward key is the name of the button's parent object. The completion handler
            // sends names containing "ColorPanelHolder" to the palette branch and stores 99 under
            // that same name.
            TALTADORInAppPurchase.Instance.OnWatchVideoEvent?.Invoke(m_SelectedColorPaletteButton.transform.parent.gameObject.name);
        }
    }

    public void OpenEditor()
    {
        if (m_OnOpenEditorEvent != null)
        {
            m_OnOpenEditorEvent.Invoke();
        }
    }

    public void OpenPurchaseImage()
    {
        // Both keys are indexed directly, so they must already be in ProductsPrices or the
        // dictionary throws KeyNotFoundException.
        m_UnlockAllGroupsPrice.text = TALTADORInAppPurchase.ProductsPrices["unlock.all.packs"];
        m_UnlockGroupPrice.text = TALTADORInAppPurchase.ProductsPrices[m_Library.GetCurrentGroupProductID()];

        if (m_OnOpenPurchaseImageEvent != null)
        {
            m_OnOpenPurchaseImageEvent.Invoke();
        }
    }

    public void OnPurchaseColorsClick(GameObject sender)
    {
        m_SelectedColorPaletteButton = sender;
        // If the price is missing, the panel still opens and keeps whatever text it showed before.
        if (TALTADORInAppPurchase.ProductsPrices.ContainsKey("colors.palette"))
        {
            m_PalettePriceText.text = TALTADORInAppPurchase.ProductsPrices["colors.palette"];
        }
        m_PurchaseColorsPanel.SetActive(true);
    }

    public void OnDoPurchaseColors()
    {
        TALTADORInAppPurchase.Purchase("colors.palette");
        m_PurchaseColorsPanel.SetActive(false);
    }

    public void ResetCamera()
    {
        // Restores orthographic size 5 and centres x and y on the origin, keeping z so the
        // camera's depth does not change.
        Camera.main.orthographicSize = 5;
        Camera.main.transform.position = new Vector3(0, 0, Camera.main.transform.position.z);
    }

    // Use this for initialization
    void Start()
    {
        // CheckPurchasedColors hides every palette button when the "colors.palette" key holds 99.
        // OnUnityLoaded then fires, the completion handlers are subscribed, and each palette is
        // finally checked on its own.
        CheckPurchasedColors();

        OnUnityLoaded?.Invoke();

        TALTADORInAppPurchase.Instance.OnPurchaseCompletedEvent += Instance_OnPurchaseCompletedEvent;
        TALTADORInAppPurchase.Instance.OnWatchVideoCompletedEvent += Instance_OnWatchVideoCompletedEvent;

        checkColorPalettes();
    }

    public void CheckPurchasedColors()
    {
        if (PlayerPrefs.GetInt("colors.palette") == 99)
        {
            foreach (GameObject btn in PurchaseColorsButtons)
            {
                btn.SetActive(false);
            }
        }
    }

    private void checkColorPalettes()
    {
        foreach (GameObject btn in PurchaseColorsButtons)
        {
            // The key is the parent object's name, the same key
            // Instance_OnWatchVideoCompletedEvent writes 99 under.
            if (PlayerPrefs.GetInt(btn.transform.parent.gameObject.name) == 99)
            {
                btn.SetActive(false);
            }
        }
    }

    private void Instance_OnWatchVideoCompletedEvent(string imageName)
    {
        // Keys containing "ColorPanelHolder" are palette holders; every other key is passed to the
        // library as an image name.
        if (!imageName.Contains("ColorPanelHolder"))
        {
            m_Library.UnlockImage(imageName, true, true);
            TALTADORAnalytics.LogUnlockImageWithVideo(imageName);
        }
        else
        {
            // Uses the button stored by the last OnPurchaseColorsClick, which has to be the
            // palette the video was watched for.
            m_SelectedColorPaletteButton.SetActive(false);
            TALTADORAnalytics.LogUnlockPaletteWithVideo(imageName);
            // Saving the value lets checkColorPalettes hide this button again on the next Start.
            PlayerPrefs.SetInt(imageName, 99);
            PlayerPrefs.Save();
        }
    }

    public void ExitApp()
    {
        Application.Quit();
    }

    private void Instance_OnPurchaseCompletedEvent(string productName)
    {
        // Buying all palettes hides every palette purchase button and returns before the group
        // checks.
        if (productName == "colors.palette")
        {
            foreach (GameObject btn in PurchaseColorsButtons)
            {
                btn.SetActive(false);
            }

            TALTADORAnalytics.LogPurchaseAllPalettes();
            return;
        }
        else if (productName.Contains("pack") && productName != "unlock.all.packs") //Unlock one group
        {
            TALTADORAnalytics.LogPurchaseOneGroup(productName);
            m_Library.UnlockGroup(productName);
        }
        else if (productName == "unlock.all.packs") // Unlock all packs
        {
            TALTADORAnalytics.LogPurchaseAllGroups();
            m_Library.UnlockAllGroups();
        }
    }

    public void ResetButtonClicked()
    {
        m_ResetPanel.SetActive(true);
    }

    public void OnMainTogglesChanged()
    {
        // Toggles are checked in the order library, my work, info, and only the first one that is
        // on fires its event. If none is on, nothing is invoked.
        if (m_LibraryToggle.isOn)
        {
            if (m_OnToggleLibraryEvent != null)
            {
                m_OnToggleLibraryEvent.Invoke();
            }
        }
        else if (m_MyWorkToggle.isOn)
        {
            if (m_OnToggleMyWorkEvent != null)
            {
                m_OnToggleMyWorkEvent.Invoke();
            }
        }
        else if (m_InfoToggle.isOn)
        {
            if (m_OnToggleInfoEvent != null)
            {
                m_OnToggleInfoEvent.Invoke();
            }
        }
    }

    public void ResetImage()
    {
        m_FillHandler.ResetImage();
        // The panel closes 0.1 s later, so Pause stays true for that short time.
        StartCoroutine("waitToCloseResetPanel");
    }

    public void CancelReset()
    {
        StartCoroutine("waitToCloseResetPanel");
    }

    IEnumerator waitToCloseResetPanel()
    {
        yield return new WaitForSeconds(0.1f);
        m_ResetPanel.SetActive(false);
    }

    /// <summary>
    /// m_ColorHistory needs at least three slots, with slot 0 as the newest. If pColor is already
    /// in slot 1 or 2 it swaps with slot 0, so [A,B,C] picking C gives [C,B,A]. A new colour shifts
    /// the others down, so [A,B,C] with D gives [D,A,B] and C is dropped.
    /// </summary>
    public void setHistoryColorFromHistoryPanel(Color pColor)
    {
        Color lastColor = m_ColorHistory[0].GetComponent<TALTADORColorButton>().m_ColorImage.color;
        Color lastColor_SecondColor = m_ColorHistory[1].GetComponent<TALTADORColorButton>().m_ColorImage.color;

        if (lastColor == pColor) // check if last color used is the same, if yes, do nothing
        {
            return;
        }
        else
        {
            // Slot 0 cannot match here because that case returned above, so index ends up as 1, 2
            // or -1.
            int index = -1;
            for (int i = 0; i < 3; i++)
            {
                if (m_ColorHistory[i].GetComponent<TALTADORColorButton>().m_ColorImage.color == pColor)
                {
                    if (index < 0)
                    {
                        index = i;
                    }
                }
            }

            if (index >= 0)
            {
                Color firstColor = m_ColorHistory[0].GetComponent<TALTADORColorButton>().m_ColorImage.color;
                m_ColorHistory[0].GetComponent<TALTADORColorButton>().m_ColorImage.color = m_ColorHistory[index].GetComponent<TALTADORColorButton>().m_ColorImage.color;
                m_ColorHistory[index].GetComponent<TALTADORColorButton>().m_ColorImage.color = firstColor;

            }
            else
            {
                m_ColorHistory[0].GetComponent<TALTADORColorButton>().m_ColorImage.color = pColor;
                m_ColorHistory[1].GetComponent<TALTADORColorButton>().m_ColorImage.color = lastColor;
                m_ColorHistory[2].GetComponent<TALTADORColorButton>().m_ColorImage.color = lastColor_SecondColor;
            }
        }
    }

    /// <summary>
    /// Always pushes without searching the history, so [A,B,C] picking B gives [B,A,B].
    /// </summary>
    public void setHistoryColor(Color pColor)
    {
        Color lastColor = m_ColorHistory[0].GetComponent<TALTADORColorButton>().m_ColorImage.color;
        Color lastColor_SecondColor = m_ColorHistory[1].GetComponent<TALTADORColorButton>().m_ColorImage.color;

        if (lastColor == pColor) // check if last color used is the same, if yes, do nothing
        {
            return;
        }
        else
        {
            m_ColorHistory[0].GetComponent<TALTADORColorButton>().m_ColorImage.color = pColor;
            m_ColorHistory[1].GetComponent<TALTADORColorButton>().m_ColorImage.color = lastColor;
            m_ColorHistory[2].GetComponent<TALTADORColorButton>().m_ColorImage.color = lastColor_SecondColor;
        }


    }

    public void ToggleColorsPanel()
    {
        m_ColorsPanel.SetActive(!m_ColorsPanel.activeSelf);
    }

    void Update()
    {
        // Escape closes the topmost layer first: the purchase panel, then the colours panel, then
        // painting via the home button, then the other tabs back to the library, then the preview.
        // Only after all of these does it open or close the exit panel.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (m_PurchaseImagePanel.activeSelf)
            {
                m_PurchaseImagePanel.SetActive(false);
            }
            else if (m_PaintingPanel.activeSelf)
            {
                if (m_ColorsPanel.activeSelf)
                {
                    ToggleColorsPanel();
                }
                else
                {
                    m_HomeButton.onClick.Invoke();
                }
            }
            else if (m_MyWorkToggle.isOn || m_InfoToggle.isOn)
            {
                m_LibraryToggle.isOn = true;
            }
            else if (m_PreviewPanel.activeSelf)
            {
                if (m_OnToggleLibraryEvent != null)
                {
                    m_OnToggleLibraryEvent.Invoke();
                }
            }
            else if (!m_ExitPanel.activeSelf)
            {
                m_ExitPanel.SetActive(true);
            }
            else if (m_ExitPanel.activeSelf)
            {
                m_ExitPanel.SetActive(false);
            }
        }
    }
}
