/*
 * Translates every marked field in this object's whole hierarchy: Awake walks the tree once, and
 * while the object is enabled the walk repeats on each onLanguageChanged. For each MonoBehaviour
 * it first calls Translate on TranslateableObject components. It then uses reflection to replace
 * fields carrying [Translateable] with text looked up in TranslationStore. Keys come from
 * GetXmlString, which combines sceneSource, sourceName (the hierarchy root's name), the path below
 * the root, the declaring type and the field name. OnValidate fills sceneSource and sourceName in
 * the editor.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;

public class TranslateObjectTreeOnLoad : MonoBehaviour
{
    /// <summary>
    /// Scene part of every key. OnValidate writes it unless overrideSceneSource is set.
    /// </summary>
    [SerializeField] private string sceneSource;
    /// <summary>
    /// When true, OnValidate leaves sceneSource and sourceName exactly as entered by hand.
    /// </summary>
    [SerializeField] private bool overrideSceneSource;
    [SerializeField,ReadOnly] private string sourceName;
    /// <summary>
    /// Falls back to the live scene's name when sceneSource is null or empty.
    /// </summary>
    public string SceneSource => string.IsNullOrEmpty(sceneSource)?gameObject.scene.name:sceneSource;
    void Awake()
    {
        TranslateTree();
    }

    private void TranslateTree()
    {
        // Iterative depth-first walk with no recursion. Children are pushed in index order, so the
        // last child is visited first.
        Stack<Transform> tStack = new Stack<Transform>();
        tStack.Push(transform);
        while (tStack.Any())
        {
            Transform t = tStack.Pop();
            foreach (MonoBehaviour component in t.GetComponents<MonoBehaviour>())
            {
                // The whole component is translated first, then any marked fields on that same
                // component.
                if (typeof(TranslateableObject).IsAssignableFrom(component.GetType()))
                {
                    (component as TranslateableObject).Translate();
                }
                // Only fields tagged [Translateable] are visited, and public and private instance
                // fields both count.
                foreach (FieldInfo fInfo in component.GetType()
                                                            .GetFields(BindingFlags.Public| BindingFlags.NonPublic| BindingFlags.Instance)
                                                            .Where(f=>f.GetCustomAttributes(typeof(TranslateableAttribute),false).Any()))
                {
                    Translate(fInfo,component);
                }
            }
            
            for(int i=0;i<t.childCount;i++)tStack.Push(t.GetChild(i));
        }
    }

    private void OnEnable()
    {
        // Awake has already translated once. This listener keeps the tree in step with later
        // language changes while the object is active.
        MonoSingleton<TranslationStore>.Instance.onLanguageChanged.AddListener(TranslateTree);
    }

    private void OnDisable()
    {
        MonoSingleton<TranslationStore>.Instance.onLanguageChanged.RemoveListener(TranslateTree);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void OnValidate()
    {
        if(overrideSceneSource)return;
        Debug.Log(gameObject.scene.IsValid());
        Transform t = transform;
        // Climbs to the top-most transform, whose name becomes sourceName, the second segment of
        // every key.
        while (t.parent != null)
        {
            t = t.parent;
        }

        sourceName = t.gameObject.name;
        // When the object belongs to no valid scene, for example a prefab asset selected in the
        // project, the scene part falls through to "Resources".
        if (gameObject.scene.IsValid())
        {
            sceneSource = ThemeKeeper.UnSeasonalizeSceneName(gameObject.scene.name);
            return;
        }

        sceneSource = "Resources";
    }
    /// <summary>
    /// Lets the same key refresh be run by hand from the component's context menu.
    /// </summary>
    [ContextMenu("Refresh")]
    private void Updoot() => OnValidate();
    
    /// <summary>
    /// Translates one marked field of a component under its full key. Strings are replaced
    /// outright, collections are rebuilt element by element, and any other object is searched for
    /// its own marked fields.
    /// </summary>
    private void Translate(FieldInfo field, MonoBehaviour o)
    {
        string xml = TranslationStore.GetXmlString(o.transform, field, sceneSource, sourceName);
        
        //If string
        if (field.FieldType.Equals(typeof(string))) 
            field.SetValue(o, MonoSingleton<TranslationStore>.Instance[xml]);
        
        //Else if ITranslatable
        else if (typeof(ITranslateable).IsAssignableFrom(field.FieldType)) 
            (field.GetValue(o) as ITranslateable).Translate(xml);
        
        //Else if array
        else if (typeof(IList).IsAssignableFrom(field.FieldType))
        {
            IList original = field.GetValue(o) as IList;
            // Creates a new collection of the field's own type through its single-int constructor,
            // passing the original count; for a string array of 3 this gives a fresh array of
            // length 3. For a list that number is only its capacity, so it is filled with the
            // original elements to be replaced.
            IList translated = field.FieldType.GetConstructor(new Type[]{typeof(int)})
                                                    .Invoke(new object[] {original.Count}) as IList;
            if (!translated.IsFixedSize) foreach (object item in original) translated.Add(item);
            for (int i = 0; i < original.Count; i++)
            {
                Type subtype = original[i].GetType();
                // Each element key gets an index suffix. For example, "S.Root.Panel.Menu.labels"
                // gives "S.Root.Panel.Menu.labels.[0]" for the first item.
                string subXml = $"{xml}.[{i}]";
                if (subtype.Equals(typeof(string)))
                    translated[i] = MonoSingleton<TranslationStore>.Instance[subXml];
                else if (typeof(ITranslateable).IsAssignableFrom(subtype))
                {
                    // ITranslateable elements are carried over as the same instance and translated
                    // in place.
                    translated[i] = original[i];
                    (translated[i] as ITranslateable).Translate(subXml);
                }
                else
                {
                    // Elements of any other type are left unset in a new array (a list keeps them).
                    Debug.LogWarning("Cannot automatically translate arrays of complex types. Consider implementing the ITranslatableInterface");
                }
            }
            // The field now refers to the new collection, and the original collection object is
            // not written to.
            field.SetValue(o,translated);
        }
        
        //Else go deeper into the object
        else
        {
            // For a nested object, each of its marked fields is handled under this key plus the
            // field name, recursing as deep as the marking goes.
            object nested = field.GetValue(o);
            foreach (FieldInfo fInfo in nested.GetType()
                         .GetFields(BindingFlags.Public| BindingFlags.NonPublic| BindingFlags.Instance)
                         .Where(v=>v.GetCustomAttributes(typeof(TranslateableAttribute),false).Any()).ToArray()
                     )
            {
                // For example, key "S.Root.Panel.Dialog.data" with marked field title becomes
                // "S.Root.Panel.Dialog.data.title".
                TranslateObjectPart(xml+"."+fInfo.Name, fInfo, nested);
            }
        }
    }

    /// <summary>
    /// Applies the same rules as Translate, but to a field inside a nested object, keyed by the
    /// path built so far rather than by GetXmlString.
    /// </summary>
    private void TranslateObjectPart(string xml, FieldInfo field, object o)
    {
        //If string
        if (field.FieldType.Equals(typeof(string)))
        {
            Debug.Log("xml: "+xml);
            field.SetValue(o, MonoSingleton<TranslationStore>.Instance[xml]);
        }

        //Else if ITranslatable
        else if (typeof(ITranslateable).IsAssignableFrom(field.FieldType))
            (field.GetValue(o) as ITranslateable).Translate(xml);
        
                //Else if array
        else if (typeof(IList).IsAssignableFrom(field.FieldType))
        {
            Debug.Log("IS PART");
            IList original = field.GetValue(o) as IList;
            IList translated = field.FieldType.GetConstructor(new Type[]{typeof(int)})
                                                    .Invoke(new object[] {original.Count}) as IList;
            if (!translated.IsFixedSize) foreach (object item in original) translated.Add(item);
            for (int i = 0; i < original.Count; i++)
            {
                Type subtype = original[i].GetType();
                string subXml = $"{xml}.[{i}]";
                if (subtype.Equals(typeof(string)))
                    translated[i] = MonoSingleton<TranslationStore>.Instance[subXml];
                else if (typeof(ITranslateable).IsAssignableFrom(subtype))
                {
                    Debug.LogWarning("ITranslateable!");
                    translated[i] = original[i];
                    (translated[i] as ITranslateable).Translate(subXml);
                }
                else
                {
                    Debug.LogWarning("Cannot automatically translate arrays of complex types. Consider implementing the ITranslatableInterface");
                }
            }
            field.SetValue(o,translated);
        }
        
        else
        {
            object nested = field.GetValue(o);
            foreach (FieldInfo fInfo in nested.GetType()
                         .GetFields(BindingFlags.Public| BindingFlags.NonPublic| BindingFlags.Instance)
                         .Where(v=>v.GetCustomAttributes(typeof(TranslateableAttribute),false).Any()).ToArray()
                     )
            {
                TranslateObjectPart(xml+"."+fInfo.Name, fInfo, nested);
            }
        }
    }
}
