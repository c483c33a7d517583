/*
 * Spawns pooled tokens on a randomised timer, stepping through the spawn points in the order left
 * by ShuffleArray and wrapping to the start. A point gets a token only if it has no children. The
 * new token is parented to that point, so the point stays skipped until the token leaves it.
 */
using UnityEngine;



public class CoinSpawner : MonoBehaviour
{
    public Transform[] spawnPoints;

    [Space]
    public Transform tokenPrefab;
    public float tokenSpawnTime;
    public float tokenSpawnRandomness;

    float timer;
    float currTime;
    int currSpawnPoint;


    private void Start()
    {
        spawnPoints.ShuffleArray();
    }

    private void Update()
    {
        timer += Time.deltaTime;
        // currTime starts at 0, so the first spawn happens on the first frame.
        if (timer > currTime)
        {
            timer = 0;
            nextSpawnPoint();
        }
    }

    void nextSpawnPoint()
    {
        Transform spawnPoint = spawnPoints[currSpawnPoint];

        if (spawnPoint.childCount == 0)
        {
            Transform token = EZ_Pooling.EZ_PoolManager.Spawn(tokenPrefab, spawnPoint.position, Quaternion.identity);

            token.parent = spawnPoint;
        }

        currSpawnPoint++;

        if (currSpawnPoint == spawnPoints.Length)
        {
            currSpawnPoint = 0;
        }

        // The next wait is uniform between tokenSpawnTime minus and plus tokenSpawnRandomness,
        // e.g. 10 ± 3 gives 7 to 13 seconds.
        currTime = Random.Range(tokenSpawnTime - tokenSpawnRandomness, tokenSpawnTime + tokenSpawnRandomness);
    }
    
}
