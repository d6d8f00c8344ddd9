/*
 * Shows a cross-promotion ad. On start it downloads an XML list of ads from XmlURL and picks a
 * random entry whose AppName differs from m_AppName. It then downloads the portrait or landscape
 * image, depending on the screen's shape, and displays it in m_ImageHolder. Tapping the ad opens
 * the stored store link and hides the image. The holder is left untouched if the download, the
 * parsing or the image fetch fails, or if no other app's ad exists.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;


public class TALTADORInHouseAd : MonoBehaviour {

	[Serializable]
	public class TALTADORInHouseAdData{
		
		private int m_Priority;
		private string m_ImageUrlPortrait;
		private string m_ImageUrlLandscape;
		private string m_StoreLink;
		private string m_AppName;

		public TALTADORInHouseAdData(){}
		public TALTADORInHouseAdData(string appName,int priority,string imgUrlPortrait,string imgUrlLandscape,string storeLink){
			this.AppName = appName;
			this.Priority = priority;
			this.ImageURLPortrait = imgUrlPortrait;
			this.ImageURLLandsacpe = imgUrlLandscape;
			this.StoreLink = storeLink;
		}

		public string AppName{get{return m_AppName;}set{m_AppName = value;}}
		public int Priority{ set{m_Priority=value;} get {return m_Priority;}}
		public string ImageURLPortrait{ set{m_ImageUrlPortrait = value;} get {return m_ImageUrlPortrait;}}
		public string ImageURLLandsacpe{ set{m_ImageUrlLandscape = value;} get {return m_ImageUrlLandscape;}}
		public string StoreLink{ set{m_StoreLink = value;} get {return m_StoreLink;}}
	}
	[Serializable]
	public class TALTADORInHouseAdXmlData{
		public List<TALTADORInHouseAdData> m_Ads= new List<TALTADORInHouseAdData>();

		/// <summary>
		/// Returns null when the list is empty or every ad belongs to the excluded app. Otherwise
		/// it redraws uniformly at random until it hits a different app, and the Exists check
		/// guarantees that the loop ends. Example: with ads A, B and C and A excluded, each draw
		/// has a 2 in 3 chance to stop.
		/// </summary>
		public TALTADORInHouseAdData GetRandomAd(string appNameToExclude){
			if(!m_Ads.Exists(ad => ad.AppName != appNameToExclude)){
				return null;
			}
			TALTADORInHouseAdData data = m_Ads[UnityEngine.Random.Range(0,m_Ads.Count)];
			while(data.AppName == appNameToExclude){
				data = m_Ads[UnityEngine.Random.Range(0,m_Ads.Count)];
			}
			return data;
		}
		/// <summary>
		/// Picks the ad with the largest Priority; on a tie the earliest in the list wins because
		/// the comparison is strict. An empty list throws at m_Ads[0].
		/// </summary>
		public TALTADORInHouseAdData GetAd(){
			int highestPriority = int.MinValue;
			TALTADORInHouseAdData data = m_Ads[0];
			foreach(TALTADORInHouseAdData ad in m_Ads){
				if(ad.Priority>highestPriority){
					highestPriority = ad.Priority;
					data = ad;
				}
			}
			return data;
		}
	}

	[HideInInspector]public TALTADORInHouseAdXmlData m_XmlData;


	public string XmlURL = "https://ads.example/ads/InHouseXmlTemplate.xml";
	public string m_AppName;

	public Image m_ImageHolder;

	/// <summary>
	/// Set in showAd from the chosen ad and opened by OnLinkClicked.
	/// </summary>
	string m_AppStoreLink;



	IEnumerator Start()
	{


		using (WWW www = new WWW (XmlURL)) {
			yield return www;
			try{
				if (www.isDone && (string.IsNullOrEmpty( www.error))) {
					string XmlText = www.text;
					this.m_XmlData = LoadXmlAds (XmlText);
					if(m_XmlData!=null){
						showAd();
					}	
				}
			}
			catch(Exception es){Debug.Log(es.Message);}
		}
	}

	public void OnLinkClicked(){
		Application.OpenURL (m_AppStoreLink);
		m_ImageHolder.gameObject.SetActive(false);
	}

	void showAd(){
		TALTADORInHouseAdData AdData = m_XmlData.GetRandomAd(m_AppName);
		if (AdData == null) {
			return;
		}

		m_AppStoreLink = AdData.StoreLink;

		// Screens taller than they are wide get the portrait image; square and wider screens get
		// the landscape one.
		if (Screen.width < Screen.height) {
			StartCoroutine (DownloadImage(AdData.ImageURLPortrait));
		} else {
			StartCoroutine (DownloadImage(AdData.ImageURLLandsacpe));
		}

	}


	IEnumerator DownloadImage(string imgURI)
	{
		using (WWW www = new WWW (imgURI)) {
			yield return www;
			if (www.isDone && (string.IsNullOrEmpty( www.error))){
				Texture2D img = new Texture2D(1, 1);
				www.LoadImageIntoTexture(img);
				Sprite sp = Sprite.Create(img,new Rect(0,0,img.width,img.height),new Vector2(0.5f,0.5f));
				m_ImageHolder.sprite = sp;
				// The holder is activated only once a sprite is ready, so no empty ad is shown.
				m_ImageHolder.gameObject.SetActive(true);
			}

		}
	}


	public static TALTADORInHouseAdXmlData LoadXmlAds(string text){
		System.IO.TextReader reader = null;
		TALTADORInHouseAdXmlData ld = null;
		try{
			var serializer = new System.Xml.Serialization.XmlSerializer(typeof(TALTADORInHouseAdXmlData),new System.Type[2]{typeof(TALTADORInHouseAdXmlData),typeof(TALTADORInHouseAdData)});
			reader = new System.IO.StringReader(text);
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.XmlResolver = null;
			ld = (TALTADORInHouseAdXmlData)serializer.Deserialize(XmlReader.Create(reader, settings));

		}
		catch(Exception es){

			Debug.LogError(es.Message);
			throw(new Exception(es.Message));
		}
		finally{if(reader != null){reader.Dispose();}}
		return ld;
	}

	// Update is called once per frame
	void Update () {

	}
}
