/*
 * Shows exactly one title image for the current language key and hides the others, and repeats
 * this each time the store raises onLanguageChanged. Awake caches the Image on this object and
 * applies the current key once. It then subscribes, so the title is already correct before any
 * language change. The "garvivik" and "matt" keys also reset Wardrobe.instance.currentHat to 0
 * and show hatButton. The four other named keys hide hatButton, and any other key shows this
 * object's own Image.
 */
using UnityEngine;
using UnityEngine.UI;
[RequireComponent(typeof(Image))]
public class TitleJazzer : MonoBehaviour
{
    /// <summary>
    /// The Image on this GameObject, used as the fallback for any key the switch does not name.
    /// </summary>
    private Image image;
    [SerializeField] private Image garvivikImage;
    [SerializeField] private Image velreviaImage;
    [SerializeField] private Image japaneseImage;
    [SerializeField] private Image chineseImage;
    [SerializeField] private Image chineseTnImage;
    [SerializeField] private Image koreanImage;

    [SerializeField] private GameObject hatButton;
    
    void Awake()
    {
        // Must be cached before UpdateImage runs, because every branch of the switch writes
        // image.enabled.
        image = GetComponent<Image>();
        UpdateImage();
        // Subscribed only after the first UpdateImage call, so the initial state comes from the
        // key already loaded and later changes re-run the switch.
        MonoSingleton<TranslationStore>.Instance.onLanguageChanged.AddListener(UpdateImage);
    }

    private void UpdateImage()
    {
        // Each case enables exactly one of the seven images. For example, key "zh" turns on
        // chineseImage and turns off the other six, including this object's own image.
        switch (MonoSingleton<TranslationStore>.Instance.currentKey)
        {
            case "garvivik":
                // Both this key and "matt" put currentHat back to 0 before the hat button is
                // shown.
                Wardrobe.instance.currentHat = 0;
                garvivikImage.enabled = true;
                velreviaImage.enabled = false;
                image.enabled = false;
                japaneseImage.enabled = false;
                chineseImage.enabled = false;
                chineseTnImage.enabled = false;
                koreanImage.enabled = false;
                hatButton.SetActive(true);
                break;
            case "matt":
                Wardrobe.instance.currentHat = 0;
                garvivikImage.enabled = false;
                velreviaImage.enabled = true;
                image.enabled = false;
                japaneseImage.enabled = false;
                chineseImage.enabled = false;
                chineseTnImage.enabled = false;
                koreanImage.enabled = false;
                hatButton.SetActive(true);
                break;
            case "ja-jp":
                garvivikImage.enabled = false;
                velreviaImage.enabled = false;
                image.enabled = false;
                japaneseImage.enabled = true;
                chineseImage.enabled = false;
                chineseTnImage.enabled = false;
                koreanImage.enabled = false;
                hatButton.SetActive(false);
                break;
            case "zh":
                garvivikImage.enabled = false;
                velreviaImage.enabled = false;
                image.enabled = false;
                japaneseImage.enabled = false;
                chineseImage.enabled = true;
                chineseTnImage.enabled = false;
                koreanImage.enabled = false;
                hatButton.SetActive(false);
                break;
            case "zh-td":
                garvivikImage.enabled = false;
                velreviaImage.enabled = false;
                image.enabled = false;
                japaneseImage.enabled = false;
                chineseImage.enabled = false;
                chineseTnImage.enabled = true;
                koreanImage.enabled = false;
                hatButton.SetActive(false);
                break;
            case "ko":
                garvivikImage.enabled = false;
                velreviaImage.enabled = false;
                image.enabled = false;
                japaneseImage.enabled = false;
                chineseImage.enabled = false;
                chineseTnImage.enabled = false;
                koreanImage.enabled = true;
                hatButton.SetActive(false);
                break;
            // Any key not named above shows this object's own image. hatButton keeps whatever
            // state an earlier case gave it.
            default:
                garvivikImage.enabled = false;
                velreviaImage.enabled = false;
                image.enabled = true;
                japaneseImage.enabled = false;
                chineseImage.enabled = false;
                chineseTnImage.enabled = false;
                koreanImage.enabled = false;
                break;
        }
    }
}
