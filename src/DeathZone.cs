using UnityEngine;

/// <summary>
/// Spins a transform around the world up axis at a fixed rate.
/// </summary>
public class DeathZone : MonoBehaviour
{
    public Transform transToRotate;
    public float rotateSpeed;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Scaled by deltaTime so rotateSpeed is in degrees per second and follows the time scale.
        transToRotate.Rotate(Vector3.up * rotateSpeed * Time.deltaTime);
    }
}
