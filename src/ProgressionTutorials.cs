/*
 * Shows one-time hint notifications as the player's fame grows. Each ProgressionHintDefinition
 * pairs a fame threshold, factions, optional act (scene) names and a SingleFireNotification that
 * holds a GUID and a triggered flag. CheckFame runs on every fame update outside endless mode and
 * shows each untriggered hint whose highest faction fame reaches its threshold in an allowed
 * scene, then marks it triggered. HintData and SetHints expose and restore those flags by GUID,
 * and Clear resets them all.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

[Serializable]
public class ProgressionHintDefinition : ITranslateable
{
    [Translateable(Description = "Title of the hint notification")]
    public string title;
    /// <summary>
    /// Compared against the highest fame among the listed factions, not their sum.
    /// </summary>
    public float fame;
    public AICustomerPersona.Faction[] factions;
    public Sprite notificationImage;
    [Tooltip("Leave empty for any")]
    public string[] acts;
    [Translateable(Description = "Text of the hint notification")]
    public string text;
    public SingleFireNotification hintData;

    public void Translate(string xml)
    {
        title = TranslationStore.Instance[xml + ".title"];
        text = TranslationStore.Instance[xml + ".text"];
    }

    public void Write(string xml, System.Xml.XmlWriter writer)
    {
        writer.WriteWhitespace(Environment.NewLine + "\t");
        writer.WriteComment("Progression hint");
        writer.WriteWhitespace(Environment.NewLine + "\t");
        writer.WriteStartElement("field");
        writer.WriteAttributeString("id", xml + ".title");
        writer.WriteString(title.Replace('<', '[').Replace('>', ']'));
        writer.WriteEndElement();
        writer.WriteWhitespace(Environment.NewLine + "\t");
        writer.WriteStartElement("field");
        writer.WriteAttributeString("id", xml + ".text");
        writer.WriteString(text.Replace('<', '[').Replace('>', ']'));
        writer.WriteEndElement();
    }
}

[Serializable]
public class SingleFireNotification
{
	[ReadOnly]
    public string guid;
    [ReadOnly]
	public bool hasTriggered;

    public SingleFireNotification()
    {
        // Each construction draws a new GUID; SetHints overwrites it with the saved one through an
        // object initializer.
        guid = Guid.NewGuid().ToString();
    }
}

[ResourceSingleton]
public class ProgressionTutorials : MonoSingleton<ProgressionTutorials>
{
    public SingleFireNotification[] HintData
    {
        get
        {
            // A new array on each call, but its elements are the same objects the hints hold, so
            // changes to them reach the hints.
            return Hints.Select(v => v.hintData).ToArray();
        }
    }

    [SerializeField]
    [Translateable]
    private ProgressionHintDefinition[] Hints;

    private ProgressionHintDefinition[] DefaultHints;

    void OnEnable()
    {
        MonoSingleton<Player>.Instance.OnFameUpdate.AddListener(CheckFame);
    }

    void OnDisable()
    {
    }

    public void Clear()
    {
        // Resetting the flags lets every hint fire again on later fame updates.
        foreach(ProgressionHintDefinition hint in Hints)
        {
            hint.hintData.hasTriggered = false;
        }
    }

    void CheckFame()
    {
        if (MonoSingleton<Player>.Instance.IsEndlessMode) return;

        var dueHints = from v in Hints
                where !v.hintData.hasTriggered
                where v.fame <= v.factions.Max(f => MonoSingleton<Player>.Instance.GetFame(f))
                where v.acts == null || v.acts.Length == 0 || v.acts.Any(a => a.Equals(SceneManager.GetActiveScene().name))
                select v;

        // The query is copied to an array before the loop sets hasTriggered. Display time is 0.13
        // s per character plus 3 s, so a 100-character hint shows for 16 s.
        foreach (ProgressionHintDefinition hint in dueHints.ToArray())
        {
            StartCoroutine(UISystem.instance.speechManager.CreateTimedNotification(hint.title, hint.text, hint.text.Length * 0.13f + 3f, InformationInstance.NotificationType.Info, hint.notificationImage, true)
                .PlaySequence(null));
            hint.hintData.hasTriggered = true;
        }
    }

    public void SetHints(SingleFireNotification[] hints)
	{
		// An inner join on GUID: hints whose GUID is missing from the given array drop out of
		// Hints, a GUID that appears twice yields two copies, and each result gets a fresh
		// SingleFireNotification with the saved flag.
		Hints = Hints.Join(hints, v => v.hintData.guid, saved => saved.guid, (v, saved) => new ProgressionHintDefinition
		{
			fame = v.fame,
			factions = v.factions,
			acts = v.acts,
			notificationImage = v.notificationImage,
			title = v.title,
			text = v.text,
			hintData = new SingleFireNotification { guid = v.hintData.guid, hasTriggered = saved.hasTriggered }
		}).ToArray();
	}

    /// <summary>
    /// Unity calls this once at runtime start-up without any scene object, by default after the
    /// first scene loads.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    static void Init()
    {
        Load();
    }
}
