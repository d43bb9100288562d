/*
 * Sits on the main menu's next-hat button. It finds the Wardrobe singleton, makes a click put on
 * the next unlocked hat, and shows the button only while another unlocked hat is there to change
 * to.
 */
using UnityEngine;
using UnityEngine.UI;

public class FindWardrobe : MonoBehaviour
{
    Wardrobe wardrobe;

    void Start()
    {
        wardrobe = MonoSingleton<Wardrobe>.Instance;
        wardrobe.hatDataChanged.AddListener(checkUnlocks);
        Button button = GetComponent<Button>();
        if (button != null)
        {
            button.onClick.AddListener(wardrobe.NextHat);
        }
        checkUnlocks();
    }

    void OnDestroy()
    {
        if (wardrobe != null)
        {
            wardrobe.hatDataChanged.RemoveListener(checkUnlocks);
        }
    }

    public void checkUnlocks()
    {
        if (wardrobe == null)
        {
            wardrobe = MonoSingleton<Wardrobe>.Instance;
        }

        int unlocked = 0;
        for (int i = 0; i < wardrobe.hats.Length && i < wardrobe.unlockedHats.Length; i++)
        {
            if (wardrobe.unlockedHats[i] && i != wardrobe.currentHat)
            {
                unlocked++;
            }
        }
        gameObject.SetActive(unlocked > 0);
    }
}
