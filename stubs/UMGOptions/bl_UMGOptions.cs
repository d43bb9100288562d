// Stand-in for the options asset's bl_UMGOptions component: Apply saves the settings.
using UnityEngine;

public class bl_UMGOptions : MonoBehaviour
{
    public void Apply()
    {
        PlayerPrefs.Save();
    }
}
