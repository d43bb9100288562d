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
		// OnDisable stops listening: listen again on each later enable.
		if (initialized)
		{
			MonoSingleton<TranslationStore>.Instance.onLanguageChanged.AddListener(OnLanguageChanged);
		}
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
		// The original font and the listener are captured on the first check, before any
		// "ja-jp" font is set.
		if (!initialized)
		{
			Init();
		}
		string currentKey = MonoSingleton<TranslationStore>.Instance.currentKey;
		if (currentKey == "ja-jp")
		{
			GetComponent<Text>().font = Resources.Load<Font>("Translation/ja-jp-font");
		}
		else
		{
			GetComponent<Text>().font = defaultFont;
		}
	}
}
