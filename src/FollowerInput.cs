/*
 * Each frame feeds the CarMotor the unit direction toward target as input, steering straight at
 * it; idle without a target.
 */
using UnityEngine;

public class FollowerInput : MonoBehaviour
{
    CarMotor motor;
    public Transform target;
    void Start()
    {
        motor = GetComponent<CarMotor>();
    }

    // Update is called once per frame
    void Update()
    {
        if(!target)
        {
            return;
        }
        motor.input = (target.position - transform.position).normalized.toVector2();
    }
}
