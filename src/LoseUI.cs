using UnityEngine;

/// <summary>
/// "Lose" scene management - a menu to continue, restart, or return to the main menu.
/// </summary>
public class LoseUI : MonoBehaviour {

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}
	void OnExitButtonPressed () {
		Application.Quit();
	}

}
