using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Adds points to the run's score and shows the score and the title of the last points.
/// </summary>
public class ScoreController : MonoBehaviour
{
    public Text scoreText;
    public Text titleText;

    public static ScoreController main;
    void Awake()
    {
        main = this;
    }

    public void addScore(string title, int points)
    {
        GameManager.main.currScore += points;
        scoreText.text = GameManager.main.currScore.ToString();
        titleText.text = (title == "" ? "" : title + " ") + "+" + points;
    }

    public void resetScore()
    {
        scoreText.text = "";
        titleText.text = "";
    }
}
