/*
 * Spawns pooled enemy cars on a randomized timer at spawn points that are out of camera view and
 * free of cars, and raises the enemy level as the game score grows so stronger car types become
 * possible. Each spawned car gets fresh stats and is aimed at the player.
 */
using UnityEngine;
using EZ_Pooling;

public class EnemySpawner : MonoBehaviour
{
    public bool spawnEnemies;

    public int currLevel;
    public int[] levelMaxScores;

    [Space]
    public LayerMask carMask;
    public float checkRadius;

    [Space]
    public Transform[] spawnPoints;
    public Transform enemyPrefab;

    public float spawnTime, spawnTimeRandomness;

    float currSpawnTime;
    float timer;
    public CarType[] enemyTypes;

    GameManager gameMan;

    // Start is called before the first frame update
    void Start()
    {
        gameMan = GameManager.main;
        init();
    }
    public void init()
    {
        currLevel = 0;
    }
        // Update is called once per frame
        void Update()
    {
        if(!spawnEnemies)
        {
            return;
        }
        timer += Time.deltaTime;

        // currSpawnTime starts at 0, so the first spawn happens on the first frame that spawning
        // is on.
        if(timer > currSpawnTime)
        {
            resetTimer();
            spawnEnemyInRandomPos();
        }
        if(Input.GetKeyDown(KeyCode.LeftControl))
        {
            spawnEnemyInRandomPos();
        }
        // At most one level per frame; e.g. with levelMaxScores {100, 300} and score 150, level 0
        // rises to 1 and stays there until 300.
        if(gameMan.currScore >= levelMaxScores[currLevel] && currLevel < enemyTypes.Length - 1)
        {
            currLevel++;
        }
    }


    void spawnEnemyInRandomPos()
    {
        Vector3 pos = spawnPoints[Random.Range(0, spawnPoints.Length)].position;
        int i = 0;
        // Redraws a random point while the current one is visible or overlaps a car; after
        // spawnPoints.Length + 1 redraws this spawn is skipped until the next timer tick.
        while (CameraController.main.inSight(pos) || Physics.OverlapSphere( pos,checkRadius,carMask).Length > 0)
        {
            i++;
            if(i > spawnPoints.Length+1)
            {
                return;
            }
            pos = spawnPoints[Random.Range(0, spawnPoints.Length)].position;

        }
        spawnEnemy(pos);
    }
    public void spawnEnemy(Vector3 pos)
    {
        var enemy = EZ_PoolManager.Spawn(enemyPrefab, pos, Quaternion.identity);
        CarController carController = enemy.GetComponent<CarController>();
        carController.init();
        // Random.Range with ints excludes the max, so level 2 picks type 0, 1 or 2; at level 0 it
        // always returns 0.
        carController.setStats(enemyTypes[Random.Range(0, currLevel + 1)]);

        carController.enemyInput.target = GameManager.main.player.transform;
    }

    void resetTimer()
    {
        timer = 0;
        currSpawnTime = Random.Range(spawnTime - spawnTimeRandomness, spawnTime + spawnTimeRandomness);
    }
}
