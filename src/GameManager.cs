/*
 * Tracks elapsed play time, cash and remaining lives in the main scene, and writes all three to
 * text fields every frame. Customers who leave unhappy call ReportUnhappyCustomer. When lives
 * reach zero, the time and cash go to ScoreManager before the "Ending" scene loads.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public AudioClip music;
    public Text TimerText;
    public Text RemainingText;
    public Text MoneyText;
    public float Timer;
    public float Money;

    public int RemainingLives;
    private int CurrentRemainingLives;

    private ScoreManager scoreManager;


    // Start is called before the first frame update
    void Start()
    {
        SoundManager.instance.PlayMusic(music);
        Timer = 0;
        Money = 0;
        // Lives count down in this private copy, so the inspector value RemainingLives keeps the
        // starting count.
        CurrentRemainingLives = RemainingLives;
        scoreManager = GameObject.Find("ScoreManager").GetComponent<ScoreManager>();
    }

    // Update is called once per frame
    void Update()
    {
        Timer += Time.deltaTime;
        TimerText.text = ((int) Timer).ToString();
        RemainingText.text = "Remaining: " + CurrentRemainingLives.ToString();
        MoneyText.text = "Cash: " + Money;
    }

    public void ReportUnhappyCustomer()
    {
        CurrentRemainingLives--;
        // With RemainingLives at 3, the third unhappy customer brings the count to 0 and ends the
        // game.
        if(CurrentRemainingLives <= 0)
        {
            EndGame();
        }
    }

    public void AddMoney(float value)
    {
        Money += value;
    }

    private void EndGame()
    {
        Debug.Log("You lose the game!");
        scoreManager.SetScore(Timer, Money);
        SceneManager.LoadScene("Ending");
    }

  
}
