/*
 * Each frame reads the scene's on-screen joystick into joystickInput and passes the same vector to
 * CarMotor as its input.
 */
using UnityEngine;

public class CarInput : MonoBehaviour
{

    CarMotor motor;
    Joystick joystick;
    public Vector2 joystickInput;

    void Start()
    {
        joystick = FindObjectOfType<Joystick>();
        motor = GetComponent<CarMotor>();
    }

    void Update()
    {
        joystickInput = new Vector2(joystick.Horizontal, joystick.Vertical);
        motor.input = joystickInput;
    }
}
