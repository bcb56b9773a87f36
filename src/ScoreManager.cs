/*
 * Carries the final time and cash from the main scene to the ending scene. Awake keeps it alive
 * across scene loads, and GameManager writes it just before the ending scene loads.
 */
using UnityEngine;

public class ScoreManager : MonoBehaviour
{
    public float finalTimer;
    public float finalMoney;

    void Awake()
    {
        DontDestroyOnLoad(this);
    }

    
    public void SetScore(float newFinalTimer, float newFinalMoney)
    {
        finalTimer = newFinalTimer;
        finalMoney = newFinalMoney;
    }

    public float GetScore()
    {
        return finalTimer;
    }
    
    public float GetMoney()
    {
        return finalMoney;
    }
}
