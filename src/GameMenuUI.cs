using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "Main in game menu" - a menu to continue, restart, or return to the main menu.
/// </summary>
public class GameMenuUI : MonoBehaviour
{
    private bool isQuitting = false;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnDisable()
    {
        PlayerPrefs.Save();
    }

    void OnExitButtonPressed()
    {
        if (isQuitting)
            return;

        isQuitting = true;
        StartCoroutine(SafeQuit());
    }

    private IEnumerator SafeQuit()
    {
        MonoSingleton<Player>.Instance.SaveGame();
        yield return new WaitWhile(() => MonoSingleton<Player>.Instance.IsSaving);
        Application.Quit();
    }

    void OnCloseButtonPressed()
    {
        if (isQuitting)
            return;

        ActManager.inst.Unpause();
    }

    void OnMainMenuButtonPressed()
    {
        if (isQuitting)
            return;

        if (ActManager.inst != null) ActManager.inst.Unpause();
        SceneTransitioner.LoadScene("main", 0.35f);
    }

    void OnClickOutsideUI()
    {
        if (isQuitting)
            return;

        ActManager.inst.Unpause();
    }
}
