using UnityEngine;

/// <summary>
/// Switches between the menu, the HUD and the game-over screen.
/// </summary>
public class MenuController : MonoBehaviour
{
    public GameObject menu;
    public GameObject hud;
    public GameObject gameOver;

    public static MenuController main;
    void Awake()
    {
        main = this;
    }

    public void gameStart()
    {
        menu.SetActive(false);
        hud.SetActive(true);
    }

    public void openGameOver()
    {
        hud.SetActive(false);
        gameOver.SetActive(true);
    }

    public void instantReset()
    {
        gameOver.SetActive(false);
        hud.SetActive(true);
    }
}
