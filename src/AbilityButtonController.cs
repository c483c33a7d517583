using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an ability's count on its button, which can be pressed only while the count is above 0.
/// </summary>
public class AbilityButtonController : MonoBehaviour
{
    public Text countText;
    public Button button;

    public void updateCount(int count)
    {
        countText.text = count.ToString();
        button.interactable = count > 0;
    }
}
