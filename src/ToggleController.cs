using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// An on/off toggle: a click flips it and raises onChanged with the new state.
/// </summary>
public class ToggleController : MonoBehaviour
{
    public bool isOn;
    public Text label;
    public UnityEvent<bool> onChanged = new UnityEvent<bool>();

    public void setState(bool on)
    {
        isOn = on;
        label.text = on ? "on" : "off";
    }

    public void click()
    {
        setState(!isOn);
        onChanged.Invoke(isOn);
    }
}
