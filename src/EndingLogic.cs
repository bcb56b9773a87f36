/*
 * Shows the final time and cash on the ending screen, stops the music on entry, and returns to the
 * "Initial" scene through Back. The values come from the ScoreManager object, which survives scene
 * loads.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class EndingLogic : MonoBehaviour
{
    public Text ScoreText;
    public Text MoneyText;

    private ScoreManager scoreManager;

    // Start is called before the first frame update
    void Start()
    {
        scoreManager = GameObject.Find("ScoreManager").GetComponent<ScoreManager>();
        SoundManager.instance.StopMusic();
    }

    // Update is called once per frame
    void Update()
    {
        if(scoreManager)
        {
            // The int cast truncates, so 59.9 seconds shows as "59 seconds".
            ScoreText.text = ((int) scoreManager.GetScore()).ToString() + " seconds";
            MoneyText.text = "$" + ((int) scoreManager.GetMoney()).ToString();
        }
    }

    public void Back()
    {
        SceneManager.LoadScene("Initial");
    }
}
