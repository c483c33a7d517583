using UnityEngine;

/// <summary>
/// Plays effect i of its list at a position and removes the copy when it is done.
/// </summary>
public class ParticleManager : MonoBehaviour
{
    public ParticleSystem[] effects;
    public float lifeTime = 2f;

    public static ParticleManager main;
    void Awake()
    {
        main = this;
    }

    public void play(Vector3 pos, Vector3 rot, int i)
    {
        ParticleSystem effect = Instantiate(effects[i], pos, Quaternion.Euler(rot));
        effect.Play();
        Destroy(effect.gameObject, lifeTime);
    }

    public void play(Vector3 pos, int i)
    {
        play(pos, Vector3.zero, i);
    }
}
