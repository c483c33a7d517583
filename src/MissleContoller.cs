using UnityEngine;

/// <summary>
/// The player's missile: flies to its target and knocks that car out on arrival. Its object stays
/// active so it can be found; only the body is shown while in flight.
/// </summary>
public class MissleContoller : MonoBehaviour
{
    public Transform target;
    public float speed;
    public GameObject body;

    public void Attack(Transform newTarget)
    {
        target = newTarget;
        body.SetActive(true);
    }

    void Update()
    {
        if (target == null)
            return;

        transform.position = Vector3.MoveTowards(transform.position, target.position, speed * Time.deltaTime);
        if (transform.position == target.position)
        {
            target.GetComponent<CarController>().die();
            target = null;
            body.SetActive(false);
        }
    }
}
