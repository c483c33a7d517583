using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The dark overlay of slow motion: its alpha eases toward targetAlpha in real time, so it keeps
/// moving while time is slowed.
/// </summary>
public class BlackContoller : MonoBehaviour
{
    public Image overlay;
    public float targetAlpha;
    public float fadeSpeed;

    public static BlackContoller main;
    void Awake()
    {
        main = this;
    }

    void Update()
    {
        Color c = overlay.color;
        c.a = Mathf.Lerp(c.a, targetAlpha, fadeSpeed * Time.unscaledDeltaTime);
        overlay.color = c;
    }
}
