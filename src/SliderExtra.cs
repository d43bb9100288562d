using UnityEngine;
using UnityEngine.UI;

//
// SliderExtra - behaviour to extend the slider to have click and move functionality
//

/// <summary>
/// Extends the functionality of a slider slightly. Lets you click to set.
/// </summary>
[RequireComponent(typeof(Slider))]
public class SliderExtra : MonoBehaviour {
	
	/// <summary> The slider component. </summary>
	private Slider slider;

	void Start () {
		slider = GetComponent<Slider> ();
	}

	void Update () {
		if(Input.GetButtonDown("Fire1")) {
			var rect = GetComponent<RectTransform>();
			Vector2 localCursor;
			if(RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, Input.mousePosition, null, out localCursor)) {
				if(rect.rect.Contains(localCursor)) {
					Debug.Log (localCursor.y);
					var canvas = GetComponentInParent<Canvas>();
					Debug.Log(localCursor.y * rect.sizeDelta.y / canvas.scaleFactor);
					localCursor -= rect.rect.min;
					switch(slider.direction) {
					case Slider.Direction.LeftToRight:
						slider.value = Mathf.Lerp (slider.minValue, slider.maxValue, localCursor.x / rect.rect.width);
						break;
					case Slider.Direction.RightToLeft:
						slider.value = Mathf.Lerp (slider.minValue, slider.maxValue, 1.0f - localCursor.x / rect.rect.width);
						break;
					case Slider.Direction.TopToBottom:
						slider.value = Mathf.Lerp (slider.minValue, slider.maxValue, 1.0f - localCursor.y / rect.rect.height);
						break;
					case Slider.Direction.BottomToTop:
						slider.value = Mathf.Lerp (slider.minValue, slider.maxValue, localCursor.y / rect.rect.height);
						break;
					}
				}
			}
		}
	}
}
