/*
 * Fetches an XML catalog of image groups from XmlLink when the component starts and deserializes
 * it into nested groups and images. When the catalog's version differs from the one saved in
 * PlayerPrefs, it stores the new version. loadXmlFile turns the downloaded text into
 * TALTADORImageGroups, and SaveTemplate writes that structure back out as XML. Errors from
 * fetching or parsing are logged, not propagated out of Start.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System;


public class TALTADORDownloader : MonoBehaviour {

	[Serializable]
	public class TALTADORImage{
		
		private string m_ImageName;
		private string m_ImageLink;
		/// <summary>
		/// Images count as paid unless the XML sets IsPaid otherwise.
		/// </summary>
		private bool m_IsPaid =true;
		public string ImageName{
			set{m_ImageName = value;}get{return m_ImageName;}
		}
		public string ImageLink{
			set{m_ImageLink = value;}get{return m_ImageLink;}
		}
		public bool IsPaid{
			set{m_IsPaid = value;}get{return m_IsPaid;}
		}

	}

	[Serializable]
	public class TALTADORImageGroup{
		private string m_GroupName;
		private string m_GroupThumImageLink;


		public List<TALTADORImage> Images = new List<TALTADORImage> ();
		public string GroupThumImageLink{
			set{m_GroupThumImageLink = value;}get{return m_GroupThumImageLink;}
		}
		public string GroupName{
			set{m_GroupName = value;}get{return m_GroupName;}
		}
	}
		[Serializable]
		public class TALTADORImageGroups{
		private string m_VersionNumber;

			public List<TALTADORImageGroup> Groups = new List<TALTADORImageGroup> ();
			public string VersionNumber{
				set{m_VersionNumber = value;}get{return m_VersionNumber;}
			}

		public void SaveImages(){
			foreach(TALTADORImageGroup gr in Groups){
				foreach(TALTADORImage img in gr.Images){
				}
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
				}

			}
		}

	}

	/// <summary>
	/// PlayerPrefs key that holds the last seen catalog version.
	/// </summary>
	public const string m_XmlVersionNumberKey = "XMLVersionNumber";


	public string XmlLink;	
	TALTADORImageGroups m_XmlData;



	IEnumerator Start()
	{
		

		using (WWW www = new WWW (XmlLink)) {
			yield return www;
			try{
			if (www.isDone && (string.IsNullOrEmpty( www.error))) {
				string XmlText = www.text;
				this.m_XmlData = this.loadXmlFile (XmlText);
				// PlayerPrefs is written only when the downloaded version differs from the stored
				// one.
				string version = PlayerPrefs.GetString(m_XmlVersionNumberKey);
				if(m_XmlData.VersionNumber != version && m_XmlData!=null){
					PlayerPrefs.SetString(m_XmlVersionNumberKey,m_XmlData.VersionNumber);
					PlayerPrefs.Save();
				}	
			}
			}
			catch(Exception es){Debug.Log(es.Message);}
		}
	}
	TALTADORImageGroups loadXmlFile(string text){
		System.IO.TextReader reader = null;
		TALTADORImageGroups ld = null;
		try{
			// The extra types list the nested group and image classes, so the serializer knows
			// every type that can appear in the document.
			var serializer = new System.Xml.Serialization.XmlSerializer(typeof(TALTADORImageGroups),new System.Type[3]{typeof(TALTADORImageGroups),typeof(TALTADORImageGroup),typeof(TALTADORImage)});
			reader = new System.IO.StringReader(text);
			XmlReaderSettings settings = new XmlReaderSettings();
			// A null resolver keeps the reader from fetching external resources that the XML
			// refers to.
			settings.XmlResolver = null;
			ld = (TALTADORImageGroups)serializer.Deserialize(XmlReader.Create(reader, settings));

		}
		catch(Exception es){
			
			Debug.LogError(es.Message);
			// Rethrows with only the message, so the catch in Start logs it again and the original
			// stack trace is lost.
			throw(new Exception(es.Message));
		}
		finally{if(reader != null){reader.Dispose();}}
		return ld;
	}


	/// <summary>
	/// Writes data as XML to fileName inside Application.persistentDataPath and replaces any
	/// existing file. Errors are logged, not thrown, and the writer is closed either way.
	/// </summary>
	public static void SaveTemplate(string fileName,TALTADORImageGroups  data ){
		System.IO.TextWriter writer = null;
		try{
			var serializer = new System.Xml.Serialization.XmlSerializer(typeof(TALTADORImageGroups),new System.Type[3]{typeof(TALTADORImageGroups),typeof(TALTADORImageGroup),typeof(TALTADORImage)});
			writer = new System.IO.StreamWriter(System.IO.Path.Combine(Application.persistentDataPath,fileName));
			serializer.Serialize(writer,data);
			Debug.Log("Save Complete to location:"+System.IO.Path.Combine(Application.persistentDataPath,fileName));

		}
		catch(Exception es){
			
			Debug.LogError(es.Message);
		}
		finally{if(writer != null){writer.Close();}}
	}

	// Update is called once per frame
	void Update () {
	
	}
}
