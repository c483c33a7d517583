using UnityEngine;

/// <summary>
/// Plays the menu or the game music, one at a time, and holds the siren.
/// </summary>
public class MusicController : MonoBehaviour
{
    public AudioSource menuMusic;
    public AudioSource gameMusic;
    public AudioSource siren;

    public static MusicController main;
    void Awake()
    {
        main = this;
    }

    public void playMenuMusic()
    {
        gameMusic.Stop();
        menuMusic.Play();
    }

    public void playGameMusic()
    {
        menuMusic.Stop();
        gameMusic.Play();
    }

    public void stopMusic()
    {
        menuMusic.Stop();
        gameMusic.Stop();
    }
}
