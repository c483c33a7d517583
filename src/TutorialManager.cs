using UnityEngine;

/// <summary>
/// Ends the tutorial: saves TutorialComplete and, once the missile has landed, loads scene 0.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    public float endDelay = 1f;

    public void endTutorial()
    {
        PlayerPrefs.SetInt("TutorialComplete", 1);
        Invoke("loadMenu", endDelay);
    }

    void loadMenu()
    {
        GameManager.main.reloadGame();
    }
}
