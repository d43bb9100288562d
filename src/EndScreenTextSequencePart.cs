/*
 * One serializable line of end-screen text with its display duration, read from and written to
 * translation XML under the id formed by the key plus ".text".
 */
using System;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class EndScreenTextSequencePart : ITranslateable
{
    public const float FadeTime = 0.5f;

    [Translateable]
    public string text;

    [Range(1, 11)]
    public float duration;

    public void Translate(string xml)
    {
        Debug.LogWarning("TRANSLTATED title subtitle");
        text = MonoSingleton<TranslationStore>.Instance[xml + ".text"];
    }

    public void Write(string xml, XmlWriter writer)
    {
        writer.WriteWhitespace(Environment.NewLine + "\t");
        writer.WriteComment("End screen text");
        writer.WriteWhitespace(Environment.NewLine + "\t");
        writer.WriteStartElement("field");
        writer.WriteAttributeString("id", xml + ".text");
        // Angle brackets are written as square brackets, so the text never contains raw < or > in
        // the XML output.
        writer.WriteString(text.Replace('<', '[').Replace('>', ']'));
        writer.WriteEndElement();
    }
}
