using UnityEngine;

/// <summary>
/// Locks the player's currTarget on the nearest cop within range that is not knocked out, or on
/// nothing.
/// </summary>
public class RadarController : MonoBehaviour
{
    public float range;

    void Update()
    {
        CarController player = GameManager.main.player;
        Transform nearest = null;
        float nearestDistance = range;
        foreach (var cop in GameManager.main.copsList)
        {
            if (cop.isDed)
                continue;
            float distance = Vector3.Distance(cop.transform.position, player.transform.position);
            if (distance <= nearestDistance)
            {
                nearest = cop.transform;
                nearestDistance = distance;
            }
        }
        player.currTarget = nearest;
    }
}
