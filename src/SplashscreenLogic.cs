/*
 * Shows the splash screen for SplashscreenTime seconds, then loads the "Initial" title scene from
 * a coroutine started in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashscreenLogic : MonoBehaviour
{

    public float SplashscreenTime;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(StartSplashscreen());
    }

    private IEnumerator StartSplashscreen()
    {
        yield return new WaitForSeconds(SplashscreenTime);
        SceneManager.LoadScene("Initial");
    }
}
