using UnityEngine;
using System.Collections;

public class TALTADORSplashScreen : MonoBehaviour {

	// Use this for initialization
	void Start () {

		StartCoroutine ("LoadFirstScene");
	}
	/// <summary>
	/// The scene name must be in the build settings, or loading fails.
	/// </summary>
	IEnumerator LoadFirstScene(){
		yield return new WaitForSeconds (0.1f);
		Application.LoadLevel ("scene_1_Backup");
	}	
	
	// Update is called once per frame
	void Update () {
	
	}
}
