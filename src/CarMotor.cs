/*
 * Moves a Rigidbody car each physics step from a 2D input direction: it turns the yaw toward the
 * input, pushes along the input, adds a forward push while boosting, then caps horizontal speed.
 * Nothing runs while the sibling CarController reports isDed.
 */
using System;
using UnityEngine;

public class CarMotor : MonoBehaviour
{
    [Header("Inputs")]
    public Vector2 input;

    [Header("Options")]
    public float accelerationSpeed;
    public float moveSpeed;
    public float steerSpeed;

    public Vector3 velocity;

    public bool boosting;
    public float boostForce;

    public float currSpeed;

    Rigidbody rb;
    private CarController brain;

    private void Start()
    {
        brain = GetComponent<CarController>();
        rb = GetComponent<Rigidbody>();
        rb.centerOfMass = Vector3.zero;
    }

    private void FixedUpdate()
    {
        if (brain.isDed) { return; }
        // Unit length makes force and turn rate independent of how far the stick is pushed.
        input.Normalize();

        // The z of the cross product is signed, so it both steers and picks the side; it is zero
        // when input matches the facing.
        float turn = Vector3.Cross(input, transform.forward.toVector2()).z;

        rb.angularVelocity = new Vector3(0, turn * steerSpeed, 0);

        rb.AddForce(input.toVector3() * accelerationSpeed);

        float extraSpeed = 0;
        if (boosting)
        {
            Vector3 dir = new Vector3(transform.forward.x, 0, transform.forward.z);
            rb.AddForce(dir * boostForce);
            extraSpeed = 14;
        }

        // Only the horizontal speed is capped, e.g. moveSpeed 20 while boosting gives 34, so
        // gravity and falls are left alone.
        Vector2 horizontalVelocity = Vector2.ClampMagnitude(rb.velocity.toVector2(), moveSpeed + extraSpeed);
        rb.velocity = new Vector3(horizontalVelocity.x, rb.velocity.y, horizontalVelocity.y);

        velocity = rb.velocity;
        currSpeed = velocity.magnitude;
    }

}
