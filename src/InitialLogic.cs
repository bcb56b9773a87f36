/*
 * Runs the title screen. It starts its music, loads "main" on Play and quits on Exit. It also
 * swaps the background for a credits image, which the next left click dismisses.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InitialLogic : MonoBehaviour
{
    public AudioClip music;

    public RawImage BackgroundImg;
    public RawImage CreditsImg;
    private bool ShowingCredits;

    // Start is called before the first frame update
    void Start()
    {
        CreditsImg.enabled = false;
        BackgroundImg.enabled = true;
        ShowingCredits = false;
        SoundManager.instance.PlayMusic(music);
    }

    // Update is called once per frame
    void Update()
    {
        // Clicks only act while credits are shown; they restore the background.
        if (Input.GetMouseButtonDown(0) && ShowingCredits)
        {
            CreditsImg.enabled = false;
            BackgroundImg.enabled = true;
            ShowingCredits = false;
        }
    }

    public void Play()
    {
        SceneManager.LoadScene("main");
    }

    public void Credits()
    {
        if(!ShowingCredits)
        {
            CreditsImg.enabled = true;
            BackgroundImg.enabled = false;
            ShowingCredits = true;
        }
    }

    public void Exit()
    {
        Application.Quit();
    }
}
