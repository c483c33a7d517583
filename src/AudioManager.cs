using UnityEngine;

/// <summary>
/// Plays the game's sounds by the name of their AudioSource.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public AudioSource[] sounds;

    public static AudioManager main;
    void Awake()
    {
        main = this;
    }

    public void Play(string name)
    {
        foreach (var sound in sounds)
        {
            if (sound.name == name)
            {
                sound.Play();
                return;
            }
        }
        Debug.LogWarning("Sound " + name + " not found");
    }
}
