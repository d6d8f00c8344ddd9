/*
 * Applies a picked color to the fill handler and records it in the main menu's color history;
 * picks made from the palette also close the colors panel shortly afterwards.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;


public class TALTADORColorButton : MonoBehaviour {

	public TALTADORFillHandler m_FillHandler;

	public Image m_ColorImage;


	public void SetColor(){
		Color colr = GetComponent<Image>().color;
		m_FillHandler.SetFillColor(colr);
		ENKUIMainMenu.Instance.setHistoryColor(colr);
		// Started by string name, so the coroutine must keep the name waitToClosePanel.
		StartCoroutine("waitToClosePanel");
	}

	public void SetColorFromHistory(){
		Color colr = m_ColorImage.color;
		m_FillHandler.SetFillColor(colr);
		ENKUIMainMenu.Instance.setHistoryColorFromHistoryPanel(colr);
	}

	IEnumerator waitToClosePanel(){
		yield return new WaitForSeconds (0.1f);
		ENKUIMainMenu.Instance.ToggleColorsPanel ();
	}
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
