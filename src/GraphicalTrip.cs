using UnityEngine;
using UnityEngine.UI;

public class GraphicalTrip : MonoBehaviour
{
    public Image whiteScreen;
    public Image whiteVignette;
    public float duration;
    Color screenColor;
    Color vignetteColor;
    float totalTime = 0.0f;
    bool active = false;

    // Start is called before the first frame update
    void Start()
    {
        screenColor = whiteScreen.color; 
        vignetteColor = whiteVignette.color; 
        screenColor.a = 0; //rgb color's opacity set to 0
        vignetteColor.a = 0;
        whiteScreen.color = screenColor;
        whiteVignette.color = vignetteColor;
        whiteScreen.CrossFadeAlpha(1, 30, false);
        whiteVignette.CrossFadeAlpha(1, 30, false);
    }

    // Update is called once per frame
    void Update()
    {
        while (active && totalTime < duration)
        {
            totalTime += Time.deltaTime;
            screenColor.a += Time.deltaTime * 0.01f;
            vignetteColor.a += Time.deltaTime * 0.01f;
        }
    }
}
