/*
 * Sets its Text to the store value under xmlName and chooses the font: the "ja-jp" resource font
 * for that key, otherwise the font the Text started with.
 */
using System;
using UnityEngine;

using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TranslateableUIText : TranslateableComponent
{
    private Font defaultFont;
    
    private void Awake()
    {
        if (!defaultFont)
        {
            defaultFont = GetComponent<Text>().font;
        }
    }

    public override string GetDefaultValue()
    {
        return GetComponent<Text>().text;
    }

    public override void Translate()
    {
        // Translate can run before this object's own Awake, for example when called from a
        // TranslateObjectTreeOnLoad higher up, so the starting font is captured here as well.
        if (!defaultFont)
        {
            defaultFont = GetComponent<Text>().font;
        }

        Text text = GetComponent<Text>();
        text.text = MonoSingleton<TranslationStore>.Instance[xmlName];
        if (MonoSingleton<TranslationStore>.Instance.currentKey.Equals("ja-jp"))
        {
            if (!defaultFont)
            {
                defaultFont = text.font;
            }
            text.font = Resources.Load<Font>("Translation/ja-jp-font");
        }
        else if(defaultFont)
        {
            text.font = defaultFont;
        }
    }
}
