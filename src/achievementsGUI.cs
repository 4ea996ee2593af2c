/*
 * Shows a sliding achievement banner made of a GUITexture label and a GUIText, both sized from
 * screen width. The banner starts hidden at startY. TakenAchievement sets the text, shows both
 * parts and plays this object's audio. Update then slides the banner up at vel pixels per second
 * until y reaches 0, holds it for maxTime seconds, slides it back to startY and hides it.
 * NewAchievement shows the translated key and stores the key as true through PrefController.
 */
using UnityEngine;

public class achievementsGUI : MonoBehaviour {

    GUITexture label;
    GUIText testo;

    float startY;

    float x;
    float y;
    float w;
    float h;
    float vel = 50.0f;

    float maxTime = 2.0f;
    float timer = 0.0f;


    float textX;
    float textY;

    public bool popUp = false;
    public bool popDown = false;

    PrefController prefScript;
    LanguageController langScript;

   
    void Start()
    {
        // NetworkRoom and _Loader take their controllers from GameManager; every other scene uses
        // zGameControl.
        if (Application.loadedLevelName != "NetworkRoom" && Application.loadedLevelName != "_Loader")
        {
            prefScript = GameObject.Find("zGameControl").GetComponent<PrefController>();
            langScript = GameObject.Find("zGameControl").GetComponent<LanguageController>();
        }
        else if (Application.loadedLevelName == "NetworkRoom" || Application.loadedLevelName == "_Loader")
        {
            prefScript = GameObject.Find("GameManager").GetComponent<PrefController>();
            langScript = GameObject.Find("GameManager").GetComponent<LanguageController>();
        }
        
        label = transform.Find("AchievementLabel").guiTexture;
        testo = transform.Find("AchievementText").guiText;
        testo.font = langScript.CurrentFont();
        // On an 800-pixel-wide screen the banner is 400×100 at x = -200 and starts at y = -100,
        // one full banner height below its anchor.
        startY = -Screen.width * 0.125f;
        x = -Screen.width * 0.25f;
        y = startY;
        w = Screen.width * 0.5f;
        h = Screen.width * 0.125f;

        label.pixelInset = new Rect(x, startY, w, h);
        textX = -Screen.width * 0.16f;
        // The text sits half a banner height above the label's bottom edge; Update keeps this
        // offset as the label moves.
        textY = label.pixelInset.height * 0.5f;
        testo.pixelOffset = new Vector2(textX, label.pixelInset.y + textY);
        testo.fontSize = Mathf.FloorToInt(Screen.width * 0.018f);
        testo.enabled = false; ;
        label.enabled = false;
    }
    public void NewAchievement(string key)
    {

        TakenAchievement(langScript.Translate(key));
        prefScript.SetBool(key, true, true);

    }
    void Update()
    {
        if (popUp)
        {
            // The banner moves by deltaTime × vel each frame, so it can pass 0 by up to one step.
            // On 800 pixels the 100-pixel slide takes about 2 seconds at vel 50.
            if (label.pixelInset.y < 0)
            {
                label.pixelInset = new Rect(x, label.pixelInset.y + (Time.deltaTime * vel), w, h);
                testo.pixelOffset = new Vector2(textX, label.pixelInset.y + textY);
            }
            else
            {
                if (timer < maxTime)
                {
                    timer += Time.deltaTime;
                }
                else
                {
                    popDown = true;
                    popUp = false;
                }
            }
        }
        // This runs in the same frame that popUp hands over, so the descent begins at once.
        if (popDown)
        {
            if (label.pixelInset.y > startY)
            {
                label.pixelInset = new Rect(x, label.pixelInset.y - (Time.deltaTime * vel), w, h);
                testo.pixelOffset = new Vector2(textX, label.pixelInset.y + textY);
            }
            else
            {
                // Resetting the timer gives the next pop its full hold time.
                popDown = false;
                timer = 0.0f;
                testo.enabled = false;
                label.enabled = false;
            }

        }
        
    }

    public void TakenAchievement(string message)
    {
        testo.text = message;
        testo.font = langScript.CurrentFont();
        popUp = true;
        testo.enabled = true;
        label.enabled = true;
        // Needs an AudioSource on this object.
        audio.Play();
        

    }
}
