using System.Collections.Generic;
using UnityEngine;


public class TALTADORInAppPurchase : MonoBehaviour
{

    public static bool IsTestMode = false;

    public static bool ShowAds = true;



    public delegate void OnPurchaseCompletedEventHandler(string productName);
    public event OnPurchaseCompletedEventHandler OnPurchaseCompletedEvent;
    public event System.Action<string> OnPurchaseProductEvent;
    public event System.Action<string> OnCheckUnFullfilledItemsEvent;
    public System.Action OnLoadLicenseEvent;
    public event System.Action<string> OnWatchVideoCompletedEvent;
    public System.Action<string> OnWatchVideoEvent;

    private static TALTADORInAppPurchase m_Instance;
    void Awake()
    {
        ShowAds = AllowAds;

        m_Instance = this;
        DontDestroyOnLoad(gameObject);
    }
    public static TALTADORInAppPurchase Instance { get { return m_Instance; } }

    public void OnVideoWatchComplete(string imgName)
    {
        if(OnWatchVideoCompletedEvent != null)
        {
            OnWatchVideoCompletedEvent(imgName);
        }
    }

    public static bool AllowAds
    {

        get
        {
#if !UNITY_EDITOR
        if (PlayerPrefs.GetInt("NoAds") == 99)
            {
                return false;
            }
#endif
            return true;
        }
    }

    // Use this for initialization
    void Start()
    {
        LoadLicense();
        CheckUnFullfilledItems();
        if (!AllowAds)
            if(OnPurchaseCompletedEvent!=null)
                OnPurchaseCompletedEvent("Remove.Ads");
    }

    public static void CheckUnFullfilledItems()
    {
        if(Instance.OnCheckUnFullfilledItemsEvent != null)
        {
            Instance.OnCheckUnFullfilledItemsEvent("Remove.Ads");
        }
    }

    private static bool isLicenseLoaded = false;

    public static void LoadLicense()
    {
        isLicenseLoaded = true; 
        if (Instance.OnLoadLicenseEvent != null)
        {
            Instance.OnLoadLicenseEvent();
        }
    }

    public static Dictionary<string, string> ProductsPrices = new Dictionary<string, string>();
    public static bool IsLicenseReady = false;




    public static void FullFill(string productID)
    {
        Debug.Log("FullFill Item");
        if (productID.Contains("Ads"))
        {
            PlayerPrefs.SetInt("NoAds", 99);
        }
        else if (productID == "colors.palette")
        {
            PlayerPrefs.SetInt("colors.palette", 99);
        }
        PlayerPrefs.Save();
        if (Instance.OnPurchaseCompletedEvent != null)
            Instance.OnPurchaseCompletedEvent(productID);
        
    }

    public static void Purchase(string productID)
    {
        if (!isLicenseLoaded)
        {
            LoadLicense();
            return;
        }
        if(Instance.OnPurchaseProductEvent!=null)
            Instance.OnPurchaseProductEvent(productID);
    }

    public void RemoveAds()
    {
        Debug.Log("Clicked remove ads");
        TALTADORInAppPurchase.Purchase("Remove.Ads");
    }




    // Update is called once per frame
    void Update()
    {
    }
}
