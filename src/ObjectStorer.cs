using UnityEngine;

/// <summary>
/// Remembers where its scene props stand at start and puts them back, still and active, for each
/// new run.
/// </summary>
public class ObjectStorer : MonoBehaviour
{
    public Transform[] objects;
    Vector3[] positions;
    Quaternion[] rotations;

    void Awake()
    {
        positions = new Vector3[objects.Length];
        rotations = new Quaternion[objects.Length];
        for (int i = 0; i < objects.Length; i++)
        {
            positions[i] = objects[i].position;
            rotations[i] = objects[i].rotation;
        }
    }

    public void restore()
    {
        for (int i = 0; i < objects.Length; i++)
        {
            objects[i].gameObject.SetActive(true);
            objects[i].position = positions[i];
            objects[i].rotation = rotations[i];
            Rigidbody rb = objects[i].GetComponent<Rigidbody>();
            if (rb)
            {
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
            }
        }
    }
}
