/*
 * Holds the active language's table mapping ids to text and tells listeners when that table
 * changes. Awake picks the language saved in PlayerPrefs under "Language", or else the primary
 * entry of translations. It loads that language from the TextAsset Resources/Translation/<key>,
 * read as XmlTranslation. Text is read through the indexer. GetXmlString builds the ids that
 * TranslateObjectTreeOnLoad asks for.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

[ResourceSingleton]
public class TranslationStore : MonoSingleton<TranslationStore>
{
    /// <summary>
    /// Awake uses the first entry marked primary as the fallback language, and First throws if no
    /// entry is primary.
    /// </summary>
    public Translation[] translations = new Translation[]{new Translation(){primary = true}};

    /// <summary>
    /// A missing id or a null value gives an empty string. Square brackets become angle brackets,
    /// so "[b]Hi[/b]" comes back as "&lt;b&gt;Hi&lt;/b&gt;".
    /// </summary>
    public string this[string key] => Translations.TryGetValue(key, out string value) && value != null ? value.Replace('[','<').Replace(']','>') : "";

    public readonly UnityEvent onLanguageChanged = new UnityEvent();

    private Dictionary<string, string> Translations { get; set; }


    [ShowInInspector] public string currentKey { get; private set; }
    
    private void Awake()
    {
        Translations = new Dictionary<string, string>();
        LoadTranslation(PlayerPrefs.GetString("Language", translations.First(t=>t.primary).key));
    }

    public void LoadTranslation(string langKey)
    {
        currentKey = langKey;
        Debug.Log("LOADING TRANSLATION FOR "+langKey);
        TextAsset translationData = Resources.Load<TextAsset>("Translation/"+langKey);
        // The old table is cleared before parsing. A duplicate id makes Dictionary.Add throw,
        // which stops the load before onLanguageChanged fires.
        Translations.Clear();
        {
            using (StringReader sr = new StringReader(translationData.text))
            using (XmlReader xr = XmlReader.Create(sr, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                XmlSerializer xmls = new XmlSerializer(typeof(XmlTranslation));
                XmlTranslation t = xmls.Deserialize(xr) as XmlTranslation;
                // A file with no field elements gives an empty table instead of a null loop.
                t.fields = t.fields ?? new XmlTranslationItem[0];
                foreach (var w in t.fields)
                {
                    Debug.Log("Add "+ w.id+", "+w.value);
                    Translations.Add(w.id,w.value);
                }
            }
        }
        onLanguageChanged.Invoke();
    }

    /// <summary>
    /// Builds "scene.object.path.Type.field", where path runs from just below the root down to t.
    /// For Root/Panel/Label with field title on class Hint, scene "S" and object "Root", the result
    /// is "S.Root.Panel.Label.Hint.title". On Root itself the path is dropped, giving
    /// "S.Root.Hint.title".
    /// </summary>
    public static string GetXmlString(Transform t, FieldInfo field, string sceneName, string objectName)
    {
        if (t.parent != null)//If second layer
        {
            string path = t.name; //Object unit name
            Transform ancestor = t;
            
            while (ancestor.parent != null && ancestor.parent.parent != null)
            {
                ancestor = ancestor.parent;
                path = ancestor.name + "." + path;
                
            }
            return $"{sceneName}.{objectName}.{path}.{field.DeclaringType.Name}.{field.Name}";
        }

        return $"{sceneName}.{objectName}.{field.DeclaringType.Name}.{field.Name}";
    }
    
    /// <summary>
    /// Unity calls this once at startup, and it hands off to Load.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    private static void Init()
    {
        Load();
    }
}

/// <summary>
/// One language choice. key is the resource name loaded from Translation/, and name holds a label
/// for it.
/// </summary>
[Serializable]
public class Translation
{
    public bool primary;
    public string key = "en-gb";
    public string name = "English";
}
