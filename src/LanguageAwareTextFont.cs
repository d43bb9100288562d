/*
 * Sets this Text's font to the "Translation/ja-jp-font" resource when the key is "ja-jp" and back
 * to the font it first had otherwise, checking again on enable and on each onLanguageChanged.
 */
using UnityEngine;
using UnityEngine.UI;
[RequireComponent(typeof(Text))]
public class LanguageAwareTextFont : MonoBehaviour
{
	private Font defaultFont;

	private bool initialized;

	private void Init()
	{
		defaultFont = GetComponent<Text>().font;
		MonoSingleton<TranslationStore>.Instance.onLanguageChanged.AddListener(OnLanguageChanged);
		initialized = true;
	}

	private void OnEnable()
	{
		OnLanguageChanged();
	}

	private void OnDisable()
	{
		MonoSingleton<TranslationStore>.Instance.onLanguageChanged.RemoveListener(OnLanguageChanged);
	}

	private void OnValidate()
	{
	}

	private void OnLanguageChanged()
	{
		string currentKey = MonoSingleton<TranslationStore>.Instance.currentKey;
		if (currentKey == "ja-jp")
		{
			GetComponent<Text>().font = Resources.Load<Font>("Translation/ja-jp-font");
		}
		else
		{
			// The original font and the listener are captured lazily, on the first check made
			// under a key other than "ja-jp".
			if (!initialized)
			{
				Init();
			}
			GetComponent<Text>().font = defaultFont;
		}
	}
}
