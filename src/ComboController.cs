/*
 * Gathers cop kills reported during a frame and, in LateUpdate, turns a qualifying batch into a
 * camera zoom on the average position of those cars. A batch qualifies with at least minComboCount
 * kills, or with any kill once more than lastTimeKilledLimitTime seconds have passed since the
 * last zoom; other batches are discarded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ComboController : MonoBehaviour
{
    public float lastTimeKilledLimitTime;
    /// <summary>
    /// Counts seconds since the last zoom; it is reset only when a zoom starts, not on every kill.
    /// </summary>
    float lastTimeKilledTimer;

    public int minComboCount;

    GameManager gameMan;
    // Start is called before the first frame update
    void Start()
    {
        gameMan = GameManager.main;
    }
    List <CarController> killedThisFrame = new List<CarController>();
    bool isSomeoneKilled;
    private void LateUpdate()
    {
        lastTimeKilledTimer += Time.deltaTime;
        if(isSomeoneKilled)
        {
            // Example with minComboCount 2 and limit 3: two kills in one frame zoom at once; a
            // single kill 1 s after a zoom is dropped, one 4 s after zooms.
            if (killedThisFrame.Count >= minComboCount || (lastTimeKilledTimer > lastTimeKilledLimitTime && killedThisFrame.Count != 0))
            {
                if (!CameraController.main.isZooming)
                {
                    lastTimeKilledTimer = 0;
                    isSomeoneKilled = false;
                    Vector3 avarage = Vector3.zero;
                    int count = 0;
                    for (int i = 0; i < killedThisFrame.Count; i++)
                    {
                        var car = killedThisFrame[i];
                        if (car)
                        {
                            avarage += car.transform.position;
                            count++;
                        }
                    }
                    // Divides by the cars still there; if none are, the camera zooms to the origin.
                    avarage /= Mathf.Max(count, 1);
                    CameraController.main.ZoomToPos(avarage);
                    print("killed this frame = " + killedThisFrame.Count);
                    killedThisFrame = new List<CarController>();
                    return;
                }
            }
        }
        if (isSomeoneKilled && killedThisFrame.Count!=0)
        {
            killedThisFrame = new List<CarController>();
            isSomeoneKilled = false;
        }
    }
    public void OnCopKilled(CarController cop)
    {
        if(!gameMan.isGameStarted)
        {
            return;
        }
        isSomeoneKilled = true;
        killedThisFrame.Add(cop);
    }
}
