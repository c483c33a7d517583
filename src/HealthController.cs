using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds a car's health and shows its bar only while the car is damaged and not knocked out.
/// </summary>
public class HealthController : MonoBehaviour
{
    public float maxHealth;
    public float currHealth;
    public Image healthBar;

    CarController car;

    void Start()
    {
        car = GetComponent<CarController>();
    }

    public void kill()
    {
        healthBar.gameObject.SetActive(false);
    }

    void Update()
    {
        healthBar.gameObject.SetActive(currHealth < maxHealth && !car.isDed);
        healthBar.fillAmount = currHealth / maxHealth;
    }
}
