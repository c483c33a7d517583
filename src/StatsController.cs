using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the stats of a car type in the garage as bars, each over its maximum among the garage's
/// cars.
/// </summary>
public class StatsController : MonoBehaviour
{
    public CarType data;
    public Image acceleration, speed, steering, health, damage;

    void Update()
    {
        if (!data)
            return;

        CarType[] cars = GarageController.main.cars;
        acceleration.fillAmount = data.accelerationSpeed / max(cars, c => c.accelerationSpeed);
        speed.fillAmount = data.moveSpeed / max(cars, c => c.moveSpeed);
        steering.fillAmount = data.steerSpeed / max(cars, c => c.steerSpeed);
        health.fillAmount = data.health / max(cars, c => c.health);
        damage.fillAmount = data.damage / max(cars, c => c.damage);
    }

    float max(CarType[] cars, System.Func<CarType, float> stat)
    {
        float m = 0f;
        foreach (var car in cars)
            m = Mathf.Max(m, stat(car));
        return m;
    }
}
