/*
 * Central game state held as the static main instance: run score, coins, ability tokens and their
 * buttons, saved progress in PlayerPrefs, and the slow-motion clock. Start loads saved scores,
 * coins and sound settings for the menu, or restarts at once in the tutorial. startGame and
 * instantRestart both end in init, which resets the per-run values; endGame banks coins, stores
 * scores and starts the slow-down. slowGame only picks a targetTime, and Update eases
 * Time.timeScale, physics step and mixer effects toward it each unpaused frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;

public class GameManager : MonoBehaviour
{
    public bool isGameStarted;

    public bool isTutorial;
    [HideInInspector]
    public CarController player;
    public CarType tutorialCarType;

    public AudioMixer mixer;
    public float pitchMult;
    public float pitchOffset;

    public float lowpassMax;
    public float lowpassMin;

    public GameObject garageCars;
    public GameObject garageShadow;

    public bool slowGameWhenPausing;

    /// <summary>
    /// Assigned in Awake, so other components can use it from their Start onward.
    /// </summary>
    public static GameManager main;

    public float targetTime;
    [Space]
    public float timeShiftSpeed;
    public float slowedTimeSpeed;
    public bool gameIsSlowed;
    bool memSlowed;

    [HideInInspector]
    public float deltaTime;

    public bool paused;
    [Space]
    [Header("GAME DATA")]
    [Header("Tokens")]
    public int boostCount;
    public int fireCount;
    public int shockCount;

    [Space]
    public AbilityButtonController boostButton;
    public AbilityButtonController fireButton;
    public AbilityButtonController shockButton;
    public Mesh fireTokenMesh;
    public Mesh boostTokenMesh;
    public Mesh shockTokenMesh;
    public Mesh healthTokenMesh;
    [Header("Coins")]
    public int currCoins;
    public int totalCoins;
    [Space]
    public Text currCoinsText;
    [Header("Score")]
    public int currScore;
    public int highScore;
    [Header("Score UI")]
    public Text hScoreText;
    public Text scoreText;
    public Text hScoreText2;
    public Text scoreText2;

    EnemySpawner enemySpawner;

    public ScoreController scoreboard;

    [Header("Toggles")]
    public ToggleController musicToggle;
    public ToggleController sfxToggle;
    [Header("Coin Sound")]
    public AudioSource coinSound;
    [Space]
    public float coinSoundResetTime;
    public float maxCoinSoundPitch;
    public float minCoinSoundPitch;
    public float coinSoundIncreaseSpeed;
    float coinSoundTimer;
    [Space]
    public ComboController comboController;
    RadarController radar;
    Coin[] coins;
    private void Awake()
    {
        main = this;
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<CarController>();
        // GetInt returns 0 for a missing key, so a player who has never finished the tutorial is
        // sent to scene 1 before anything else starts.
        if (!isTutorial && PlayerPrefs.GetInt("TutorialComplete") == 0)
        {
            loadTutorialLevel();
        }
    }
    void Start()
    {
        coins = FindObjectsOfType<Coin>();
        enemySpawner = GetComponent<EnemySpawner>();
        radar = FindObjectOfType<RadarController>();
        Time.timeScale = 1;
        // 0.02 is the base physics step; elsewhere it is multiplied by the time scale, so physics
        // keeps the same number of steps per real second in slow motion.
        Time.fixedDeltaTime = 0.02f;
        if (isTutorial)
        {
            instantRestart();
            return;
        }
        MusicController.main.playMenuMusic();
        updatePlayerData();
        showPlayer();
        loadScores();
        loadCoins();
        loadSoundPrefs();
        setScoreUI(PlayerPrefs.GetInt("lastScore"), highScore);
        

    }
    public void hackGame()
    {
        totalCoins += 10000;
    }
    public void reloadGame()
    {
        SceneManager.LoadScene(0);
    }
    public void loadTutorialLevel()
    {
        SceneManager.LoadScene(1);
    }

    public void pauseGame()
    {
        Time.timeScale = 0;
        paused = true;
    }
    /// <summary>
    /// Returns to targetTime rather than 1, so a game paused while slowed resumes slowed.
    /// </summary>
    public void resumeGame()
    {
        Time.timeScale = targetTime;
        Time.fixedDeltaTime = targetTime * 0.02f;
        paused = false;
    }
    public void openMusic(bool isOn)
    {
        // 0 dB leaves the mixer group as is and -80 dB silences it; the choice is saved as 1 or 0.
        mixer.SetFloat("music", isOn ? 0 : -80);
        PlayerPrefs.SetInt("music", isOn ? 1 : 0);
    }

    public void openSFX(bool isOn)
    {
        mixer.SetFloat("sfx", isOn ? 0 : -80);
        PlayerPrefs.SetInt("sfx", isOn ? 1 : 0);
    }

    public void loadSoundPrefs()
    {
        // Only the music key is checked, so both settings default to on together the first time.
        if(!PlayerPrefs.HasKey("music"))
        {
            PlayerPrefs.SetInt("music", 1);
            PlayerPrefs.SetInt("sfx", 1);
        }
        mixer.SetFloat("music",PlayerPrefs.GetInt("music") == 1 ? 0: -80);
        musicToggle.setState(PlayerPrefs.GetInt("music") == 1);
        mixer.SetFloat("sfx", PlayerPrefs.GetInt("sfx") == 1 ? 0 : -80);
        sfxToggle.setState(PlayerPrefs.GetInt("sfx") == 1);

    }

    void loadScores()
    {
        highScore = PlayerPrefs.GetInt("highScore");
    }
    public List<CarController> copsList = new List<CarController>();
    public void OnCopKilled(CarController cop)
    {
        if (!isGameStarted)
        {
            return;
        }
        if(comboController)
        {
            comboController.OnCopKilled(cop);
        }
    }
    public void KillAllCops()
    {
        StartCoroutine(KillAllCopsEnum());
    }
    /// <summary>
    /// Works on a snapshot of copsList and kills one cop every 0.1 s of scaled time, skipping ones
    /// already destroyed; five cops take about half a second.
    /// </summary>
    IEnumerator KillAllCopsEnum()
    {
        List<CarController> copsToKill = new List<CarController>();
        foreach (CarController cop in copsList)
        {
            copsToKill.Add(cop);
        }
        for (var i = 0; i < copsToKill.Count; i++)
        {
            if(copsToKill.Count < i)
            {
                continue;
            }
            yield return new WaitForSeconds(0.1f);
            if (copsToKill.Count < i)
            {
                continue;
            }
            if (copsToKill[i])
            {
                copsToKill[i].die();
            }

        }
    }
    /// <summary>
    /// Writes highScore only when beaten, so a lower score leaves the saved value untouched.
    /// </summary>
    void checkHighScore()
    {
        if(currScore > highScore)
        {
            PlayerPrefs.SetInt("highScore", currScore);
            highScore = currScore;
        }
    }
    void loadCoins()
    {
        totalCoins = PlayerPrefs.GetInt("totalCoins");
    }
    public void saveCoins()
    {
        PlayerPrefs.SetInt("totalCoins", totalCoins);
    }

    /// <summary>
    /// init runs last, after the player and camera are set up, to clear the previous run's score,
    /// coins and tokens.
    /// </summary>
    public void startGame()
    {
        showPlayer();
        player.FreePlayer();
        MenuController.main.gameStart();
        isGameStarted = true;
        CameraController.main.gameStarting();
        player.isDed = false;
        enemySpawner.spawnEnemies = true;
        player.getTrails();
        init();
    }
    void resetPlayer()
    {
        player.rb.velocity = Vector3.zero;
        player.rb.angularVelocity = Vector3.zero;
    }
    /// <summary>
    /// Marking the player dead keeps Update's slow-motion checks off while the menu shows.
    /// </summary>
    public void initMenuView()
    {
        showPlayer();
        knockEffectDelay();
        player.ReturnToCenter();
        resetPlayer();
        player.init();
        player.isDed = true;
        CameraController.main.gameEnded();
        MusicController.main.siren.Stop();
        KillAllCops();
    }

    public void updatePlayerData()
    {
        if (!isTutorial)
        {
            player.setStats(GarageController.main.currData);
        }
        else
        {
            player.setStats(tutorialCarType);
        }


    }
    public void hidePlayer()
    {
        player.gameObject.SetActive(false);
        garageCars.SetActive(true);
        garageShadow.SetActive(true);
    }
    public void showPlayer()
    {
        resetPlayer();
        player.gameObject.SetActive(true);
        garageCars.SetActive(false);
        garageShadow.SetActive(false);
    }


    /// <summary>
    /// Resets the player to the origin with zero velocity without returning to the menu; the
    /// tutorial starts through here from Start.
    /// </summary>
    public void instantRestart()
    {
        isGameStarted = true;
        knockEffectDelay();
        player.transform.position = Vector3.zero;
        player.transform.rotation = Quaternion.identity;
        player.rb.velocity = Vector3.zero;
        player.rb.angularVelocity = Vector3.zero;
        player.init();
        MenuController.main.instantReset();
        player.getTrails();
        // Only outside the tutorial are leftover cops despawned and spawning turned on again.
        if (!isTutorial)
        {
            foreach (var cop in copsList)
            {
                cop.despawn();
            }
            copsList = new List<CarController>();
            enemySpawner.spawnEnemies = true;
        }
        CameraController.main.gameStarting();
        player.isDed = false;
        init();
    }
    public void setScoreUI(int score,int hscore)
    {
        scoreText.text = score.ToString();
        hScoreText.text = hscore.ToString();
        scoreText2.text = score.ToString();
        hScoreText2.text = hscore.ToString();
    }
    /// <summary>
    /// The slow-down from slowGame(true) is undone by knockEffectDelay after 0.5 s; Invoke counts
    /// scaled time, so this lasts longer in real time while slowed.
    /// </summary>
    public void endGame()
    {
        isGameStarted = false;
        MusicController.main.stopMusic();
        radar.gameObject.SetActive(false);
        MenuController.main.openGameOver();
        enemySpawner.spawnEnemies = false;
        CameraController.main.targetZoom = 0.5f;
        slowGame(true);
        Invoke("knockEffectDelay", 0.5f);
        checkHighScore();
        
        setScoreUI(currScore, highScore);
        
        // Run coins are banked into totalCoins and saved before the last score is stored for the
        // menu.
        totalCoins += currCoins;
        currCoins = 0;
        saveCoins();
        PlayerPrefs.SetInt("lastScore", currScore);
    }


    void restoreCoins()
    {
        foreach (var coin in coins)
        {
            coin.restore();
        }
    }
    void knockEffectDelay()
    {
        slowGame(false);
        CameraController.main.targetZoom = 1;
    }
    /// <summary>
    /// Resets all per-run values and the UI counts; currLevel is reset here too, so enemy strength
    /// starts over on each run.
    /// </summary>
    public void init()
    {
        currCoins = 0;
        currScore = 0;
        gameIsSlowed = false;
        boostCount = 0;
        fireCount = 0;
        shockCount = 0;
        boostButton.updateCount(0);
        fireButton.updateCount(0);
        shockButton.updateCount(0);
        enemySpawner.currLevel = 0;
        currScore = 0;
        radar.gameObject.SetActive(true);
        GetComponent<ObjectStorer>().restore();
        if(!isTutorial)
        {
            restoreCoins();
            scoreboard.resetScore();
            MusicController.main.playGameMusic();
            MusicController.main.siren.Play();
        }
    }
    public void restartGame()
    {
        SceneManager.LoadScene(0);
    }
    /// <summary>
    /// Each token type is capped at 3; the button is refreshed even at the cap, and unknown type
    /// strings change nothing.
    /// </summary>
    public void increaseAbility(string type)
    {
        if (type=="shock")
        {
            if(shockCount<3)
            shockCount++;
            shockButton.updateCount(shockCount);
        }
        if (type == "boost")
        {
            if (boostCount < 3)
                boostCount++;
            boostButton.updateCount(boostCount);
        }
        if (type == "fire")
        {
            if (fireCount < 3)
                fireCount++;
            fireButton.updateCount(fireCount);
        }
    }
    /// <summary>
    /// Each coin raises the pitch by coinSoundIncreaseSpeed and plays the sound until the pitch
    /// reaches maxCoinSoundPitch; from then coins are silent and don't restart coinSoundTimer, so
    /// Update drops the pitch back to minCoinSoundPitch after coinSoundResetTime.
    /// </summary>
    public void increaseCurrCoin(int amount)
    {
        if (!isGameStarted)
        {
            return;
        }
        currCoins += amount;
        if (coinSound.pitch < maxCoinSoundPitch)
        {
            coinSound.pitch += coinSoundIncreaseSpeed;
            coinSound.Play();
            coinSoundTimer = 0;
        }

    }
    /// <summary>
    /// Damage falls off linearly with distance: range 10, damage 50 and a car 4 away gives (10 - 4)
    /// / 10 = 0.6, so 30 damage; cars at or past range take none. Cars killed by this blast get no
    /// push. Iterates a copy of copsList.
    /// </summary>
    public void Explosion(Vector3 pos, float range, float force, float damage)
    {
        foreach (var car in copsList.ToArray())
        {
            if (car.isDed)
            {
                continue;
            }

            float damageMult = (range - Vector3.Distance(pos, car.transform.position)) / range;
            float dealtDamage = damageMult * damage;
            if(dealtDamage>0)
            {
                car.getDamage(dealtDamage);
            }
            if (car.isDed)
            {
                continue;
            }
            car.rb.AddExplosionForce(force, pos, range);

        }
    }
    void Update()
    {
        if (!isTutorial)
        {
            if (isGameStarted)
            {
                currCoinsText.text = currCoins.ToString();
            }
            else
            {
                currCoinsText.text = totalCoins.ToString();
            }
        }
        if (Input.GetKeyDown(KeyCode.K) && !player.isDed)
        {
            player.die();
        }
        if(Input.GetKeyDown(KeyCode.M))
        {
            PlayerPrefs.DeleteAll();
        }
        // While paused the time blend is skipped, so Time.timeScale stays at 0.
        if (paused)
        {
            return;
        }


        coinSoundTimer += Time.deltaTime;

        if (coinSoundTimer > coinSoundResetTime)
        {
            coinSound.pitch = minCoinSoundPitch;
        }
        // With slow motion turned off, full speed and no dimming are forced every frame.
        if (!slowGameWhenPausing)
        {
            BlackContoller.main.targetAlpha = 0;
            targetTime = 1;
        }

        float currTime = Time.timeScale;
        // Real frame time: at timeScale 0.25 a scaled delta of 0.005 s gives 0.02 s, so the blend
        // speed doesn't shrink as the game slows.
        deltaTime = Time.deltaTime / currTime;
        if (currTime != targetTime)
        {
            currTime = currTime.increment(targetTime, timeShiftSpeed * deltaTime);
            Time.timeScale = currTime;
            Time.fixedDeltaTime = currTime * 0.02f;
            // Audio follows the clock: pitch is linear in currTime, and the lowpass cutoff moves
            // from lowpassMin at 0 to lowpassMax at 1.
            mixer.SetFloat("pitch", currTime * pitchMult + pitchOffset);
            mixer.SetFloat("lowpass", Mathf.Lerp(lowpassMin, lowpassMax, currTime));
        }
        if (player.isDed || !isGameStarted)
        {
            return;
        }
        // Slows the game while the joystick is released or the camera is zooming, and restores
        // speed once there is input and no zoom.
        if (!gameIsSlowed)
        {
            if (player.playerInput.joystickInput == Vector2.zero || CameraController.main.isZooming)
            {
                slowGame(true);
            }
        }
        else
        {
            if (gameIsSlowed && player.playerInput.joystickInput != Vector2.zero && !CameraController.main.isZooming)
            {
                slowGame(false);
            }
        }
    }

    /// <summary>
    /// Only sets the target; Update eases Time.timeScale toward it. Does nothing when
    /// slowGameWhenPausing is off, and skips the dark overlay during a camera zoom.
    /// </summary>
    public void slowGame(bool slow)
    {
        if (!slowGameWhenPausing)
        {
            return;
        }
        gameIsSlowed = slow;
        if (slow)
        {
            if(!CameraController.main.isZooming)
            BlackContoller.main.targetAlpha = 1;
            targetTime = slowedTimeSpeed;
        }
        else
        {
            BlackContoller.main.targetAlpha = 0;
            targetTime = 1;
        }
    }
    /// <summary>
    /// Each ability first spends a token, updating its button count, then scores, shakes the camera
    /// and triggers the player action; with no tokens it returns early.
    /// </summary>
    public void useBoost()
    {
        if (boostCount <= 0)
        {
            return;
        }
        boostCount--;
        boostButton.updateCount(boostCount);
        ScoreController.main.addScore("boost", 20);
        EZCameraShake.CameraShaker.Instance.ShakeOnce(0.8f, 6, 0, 3);
        player.startBoosting();
    }

    public void useFire()
    {

        if (fireCount <= 0)
        {
            return;
        }
        // Firing needs a token, a current target and no missile already chasing one; in the
        // tutorial it ends the tutorial instead of scoring.
        if(player.currTarget == null)
        {
            return;
        }
        if(player.missle.target != null)
        {
            return;
        }
        if(!isTutorial)
            ScoreController.main.addScore("firee", 25);
        else
        {
            FindObjectOfType<TutorialManager>().endTutorial();
        }
        fireCount--;
        fireButton.updateCount(fireCount);
        EZCameraShake.CameraShaker.Instance.ShakeOnce(0.8f, 6, 0, 2);
        player.fireMissle();
    }
    public void useShock()
    {
        if(shockCount<=0)
        {
            return;
        }
        ScoreController.main.addScore("shockwave", 30);
        shockCount--;
        shockButton.updateCount(shockCount);
        EZCameraShake.CameraShaker.Instance.ShakeOnce(0.8f, 6, 0, 2);
        player.shockWave();
    }


}
