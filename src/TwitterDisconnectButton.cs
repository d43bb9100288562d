/*
 * Button that deletes the stored login and can only be clicked while any of those PlayerPrefs keys
 * exist.
 */
using UnityEngine;
using UnityEngine.UI;
[RequireComponent(typeof(Button))]
public class TwitterDisconnectButton : MonoBehaviour
{
    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(()=>
        {
            MonoSingleton<TwitterIntegration>.Instance.ClearPrefsData();
            // Checked again right after clearing, so the button greys out at once.
            UpdateClearInteractability();
        });
    }

    private void OnEnable()
    {
        UpdateClearInteractability();
    }

    private void UpdateClearInteractability()
    {
        GetComponent<Button>().interactable = MonoSingleton<TwitterIntegration>.Instance.hasPrefsData;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
