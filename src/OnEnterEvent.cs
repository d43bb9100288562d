using UnityEngine;

/// <summary>
/// This class triggers the method specified when the player presses enter.
/// </summary>
public class OnEnterEvent : MonoBehaviour {

	/// <summary> The message that should be sent up to the parents, using Unity's SendMessegeUpward system.</summary>
	public string SendMessegeUpwards = "OnEvent";

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetButtonDown("Submit")) {
			SendMessageUpwards(SendMessegeUpwards);
		}
	}
}
