// Stand-in for the asset store's on-screen Joystick: the host sets the stick's position.
using UnityEngine;

public class Joystick : MonoBehaviour
{
    public Vector2 stick;
    public float Horizontal => Vector2.ClampMagnitude(stick, 1f).x;
    public float Vertical => Vector2.ClampMagnitude(stick, 1f).y;
}
