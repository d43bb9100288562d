/*
 * Holds translatable tutorial texts and shows timed hints on a new game that is not loaded from a
 * save: the easel hint after 7 seconds, the register hint half a game day later, and the scroll
 * hint 45 seconds after that. The easel and register hints appear only if their DoHighlight call
 * returns true. Each notification stays on screen 0.31 seconds per character of its text.
 * IntroductionInfo reads its title and text from TranslationStore and writes them as XML field
 * elements under a key prefix.
 */
using System;
using System.Collections;
using System.Xml;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class IntroductionInfo : ITranslateable
{
    [Translateable]
    public string title;
    [Translateable]
    public string text;
    public Sprite image;

    /// <summary>
    /// Keys are the prefix plus ".title" and ".text", the same keys Write puts in the field ids.
    /// </summary>
    public void Translate(string xml)
    {
        title = TranslationStore.Instance[xml + ".title"];
        text = TranslationStore.Instance[xml + ".text"];
    }

    public void Write(string xml, XmlWriter writer)
    {
        writer.WriteWhitespace(Environment.NewLine + "\t");
        writer.WriteComment("Transition text for " + GetType().Name);
        writer.WriteWhitespace(Environment.NewLine + "\t");
        writer.WriteStartElement("field");
        writer.WriteAttributeString("id", xml + ".title");
        // Angle brackets become square brackets in the written text; Translate does not change
        // them back. title and text must be non-null, or Replace throws.
        writer.WriteString(title.Replace('<', '[').Replace('>', ']'));
        writer.WriteEndElement();
        writer.WriteWhitespace(Environment.NewLine + "\t");
        writer.WriteStartElement("field");
        writer.WriteAttributeString("id", xml + ".text");
        writer.WriteString(text.Replace('<', '[').Replace('>', ']'));
        writer.WriteEndElement();
    }
}

public class GameIntroductor : MonoBehaviour
{
    [SerializeField]
    [Translateable]
    private IntroductionInfo easelIntroduction;

    [SerializeField]
    [Translateable]
    private IntroductionInfo registerIntroduction;

    [SerializeField]
    [Translateable]
    private IntroductionInfo scrollHint;


    void Awake()
    {
        // Games restored from a save skip the whole tutorial.
        if (!MonoSingleton<Player>.Instance.ShouldInitializeFromSave)
        {
            StartCoroutine(TutorialSequence());
        }
    }

    void Update()
    {

    }

	IEnumerator TutorialSequence()
	{
		yield return new WaitForSeconds(7f);
        // For example, a 100-character easel text stays on screen for 31 seconds.
        if (FindObjectOfType<InteractableEasel>().DoHighlight())
        {
            NotificationInstance easelNotification =
                UISystem.instance.speechManager.CreateTimedNotification(
                easelIntroduction.title, easelIntroduction.text, easelIntroduction.text.Length * 0.31f, InformationInstance.NotificationType.Info, easelIntroduction.image, true);
            easelNotification.StartCoroutine(easelNotification.PlaySequence(null));
        }

		// Half a game day; with a 120-second day this waits 60 seconds.
		yield return new WaitForSeconds(DayCycle.instance.dayLengthInSeconds * 0.5f);

		if(FindObjectOfType<InteractableRegister>().DoHighlight())
        {
			NotificationInstance registerNotification = 
                UISystem.instance.speechManager.CreateTimedNotification(
                registerIntroduction.title, registerIntroduction.text, registerIntroduction.text.Length * 0.31f, InformationInstance.NotificationType.Info, registerIntroduction.image, true);
			// This coroutine runs on the GameIntroductor, while the other two hints run on their
			// own notification objects.
			StartCoroutine(registerNotification.PlaySequence(null));
		}

		yield return new WaitForSeconds(45f);

		// Unlike the first two hints, the scroll hint is shown without checking any highlight.
		NotificationInstance scrollNotification = UISystem.instance.speechManager.CreateTimedNotification(
            scrollHint.title, scrollHint.text, scrollHint.text.Length * 0.31f, InformationInstance.NotificationType.Info, scrollHint.image, true);
        scrollNotification.StartCoroutine(scrollNotification.PlaySequence(null));
	}
}
