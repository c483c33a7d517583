// One short test for each thing the game does, then the rules that those rest on, grouped by
// class. They load the scenes that play/ builds, keep PlayerPrefs in a temporary file and drive the
// game with the host's own commands.
using System.IO;
using System.Linq;
using NUnit.Framework;
using UnityEngine;
using UnityEngine.UI;

public class GameTests
{
    /// <summary>
    /// Path of a fresh temporary prefs file for each test, so no test sees another's saved scores,
    /// coins or settings.
    /// </summary>
    string prefs;

    [SetUp]
    public void SetUp()
    {
        prefs = Path.GetTempFileName();
        // A fixed seed makes the game's random choices repeat from run to run, so spawns and token
        // types come out the same each time.
        Random.InitState(1);
        // Cleared here so that TearDown's check counts only the errors logged during this test.
        Debug.errors = 0;
    }

    [TearDown]
    public void TearDown()
    {
        File.Delete(prefs);
        // Any error logged by the game fails the test even when all of its assertions passed.
        Assert.That(Debug.errors, Is.Zero, "the scripts logged errors");
    }

    /// <summary>Starts the game on these prefs, by default a player who has done the tutorial.</summary>
    void Start(string prefLines = "TutorialComplete\t1")
    {
        // Each pref is written as a key and value split by a tab, one per line; an empty argument
        // gives an empty prefs file, as on a first start.
        File.WriteAllText(prefs, prefLines);
        Host.Start(prefs);
        // Gives the scene time to run its start-up code before the test looks at it.
        Do("wait 0.2");
    }

    void Run()
    {
        Start();
        // Play must come after the menu is up, and the one second of waiting lets the run begin
        // before the test drives the car.
        Do("tap Play", "wait 1");
    }

    static void Do(params string[] lines)
    {
        foreach (var line in lines)
            Host.Do(line);
    }

    static GameManager gm => GameManager.main;
    static CarController player => GameManager.main.player;
    /// <summary>
    /// First throws if no Text of that name exists, so a missing label fails the test at once.
    /// </summary>
    static string Text(string name) => Object.FindObjectsOfType<Text>().First(t => t.name == name).text;
    static Coin Token() => Object.FindObjectsOfType<Coin>().First(c => c.isToken);

    static CarController Cop(float x, float z, float health = 30f)
    {
        gm.GetComponent<EnemySpawner>().spawnEnemy(new Vector3(x, 0f, z));
        CarController cop = gm.copsList.Last();
        // The default of 30 is the figure the shockwave test's expected damage is worked from.
        cop.health.currHealth = health;
        return cop;
    }

    [Test]
    public void FirstStartSendsNewPlayerToTutorialAndReturningOneToMenu()
    {
        Start("");
        // Without TutorialComplete the tutorial scene, 1, is loaded; with it the menu scene, 0,
        // shows the saved scores.
        Assert.That(Engine.loadedScene, Is.EqualTo(1));
        Start("TutorialComplete\t1\nlastScore\t40\nhighScore\t90\ntotalCoins\t12");
        Assert.That(Engine.loadedScene, Is.EqualTo(0));
        Assert.That(MenuController.main.menu.activeSelf);
        Assert.That((Text("LastScore"), Text("HighScore"), Text("Coins")), Is.EqualTo(("40", "90", "12")));
        Assert.That(MusicController.main.menuMusic.isPlaying && CameraController.main.isOrbitting);
    }

    [Test]
    public void TutorialFireSavesTutorialCompleteAndLoadsMenu()
    {
        Start("");
        Assert.That(gm.isGameStarted && MenuController.main.hud.activeSelf);
        Coin fireToken = Object.FindObjectsOfType<Coin>().First(c => c.type == "fire");
        // Holding the stick forward for 0.7 seconds drives the car into the tutorial's fire token,
        // which must raise fireCount to 1.
        Do("stick 0 1", "wait 0.7", "stick 0 0", "wait 0.2");
        Assert.That(gm.fireCount, Is.EqualTo(1));
        Assert.That(fireToken.isDed, "a fixed token never comes back");
        // Firing ends the tutorial; the seven seconds cover the finish before the menu scene
        // loads.
        Do("tap Fire", "wait 7");
        Assert.That(PlayerPrefs.GetInt("TutorialComplete"), Is.EqualTo(1));
        Assert.That(Engine.loadedScene, Is.EqualTo(0));
        Assert.That(MenuController.main.menu.activeSelf);
    }

    [Test]
    public void PlayStartsRun()
    {
        Start();
        Transform prop = gm.GetComponent<ObjectStorer>().objects[0];
        Vector3 home = prop.position;
        // The prop is lifted before Play so that the test can see Play put every stored object
        // back at its home position.
        prop.position += Vector3.up * 5f;
        Do("tap Play", "wait 4");
        Assert.That(!MenuController.main.menu.activeSelf && MenuController.main.hud.activeSelf);
        Assert.That(CameraController.main.isOrbitting, Is.False);
        Assert.That(MusicController.main.gameMusic.isPlaying && MusicController.main.siren.isPlaying);
        Assert.That(prop.position, Is.EqualTo(home));
        Assert.That(gm.copsList, Is.Not.Empty);
    }

    [Test]
    public void StickDrivesCarAndReleasingItSlowsTime()
    {
        Run();
        Do("stick 0 1", "wait 1");
        // After a second of full forward stick the car goes faster than 15 along z, yet stays
        // within one unit of its motor's moveSpeed.
        Assert.That(player.rb.velocity.z, Is.GreaterThan(15f));
        Assert.That(player.rb.velocity.magnitude, Is.LessThanOrEqualTo(player.motor.moveSpeed + 1f));
        Do("stick 1 0", "wait 0.25");
        Assert.That(player.driftSmokeL.isPlaying && player.driftSound.isPlaying);
        Do("wait 1");
        // Holding the stick right for 1.25 seconds should have turned the car to face close to +x.
        Assert.That(player.transform.forward.x, Is.GreaterThan(0.9f));
        // Letting go of the stick slows time and the mixer pitch to below half and darkens the
        // overlay; pushing it again must bring timeScale back to 1.
        Do("stick 0 0", "wait 1");
        gm.mixer.GetFloat("pitch", out float pitch);
        Assert.That(Time.timeScale, Is.LessThan(0.5f));
        Assert.That(pitch, Is.LessThan(0.5f));
        Assert.That(BlackContoller.main.overlay.color.a, Is.GreaterThan(0.5f));
        Do("stick 0 1", "wait 1");
        Assert.That(Time.timeScale, Is.EqualTo(1f));
    }

    [Test]
    public void CopsSpawnOutOfSightAndHeadForPlayer()
    {
        Run();
        // LeftControl spawns one cop, as DebugKeysAndCheat also checks.
        Do("key LeftControl");
        CarController cop = gm.copsList.Last();
        Assert.That(CameraController.main.inSight(cop.transform.position), Is.False);
        Assert.That(cop.enemyInput.target, Is.SameAs(player.transform));
        float distance = Vector3.Distance(cop.transform.position, player.transform.position);
        Do("wait 2");
        Assert.That(Vector3.Distance(cop.transform.position, player.transform.position), Is.LessThan(distance));
    }

    [Test]
    public void CrashesDamageAndKnockedCopScoresAndReturnsToPool()
    {
        Run();
        CarController cop = Cop(47.5f, 0f, 1f);
        // At 20 units a second the cop covers 4 units in 0.2 seconds, more than the 2.5 between x
        // = 47.5 and the wall at x = 50, and its 1 health cannot survive the crash.
        cop.rb.velocity = new Vector3(20f, 0f, 0f);
        Do("wait 0.2");
        Assert.That(cop.isDed, "the wall at x = 50 was hit");
        Assert.That(Text("ScoreTitle"), Does.StartWith("Police Knocked"));
        Assert.That(gm.currCoins, Is.EqualTo(1));
        Cop(8f, 0f);
        Do("stick 1 0", "wait 1");
        Assert.That(player.health.currHealth, Is.LessThan(player.health.maxHealth));
        // Spawning is turned off so that the knocked cop, once despawned after the 4.5 seconds, is
        // not brought back into use.
        gm.GetComponent<EnemySpawner>().spawnEnemies = false;
        Do("wait 4.5");
        Assert.That(cop.gameObject.activeSelf, Is.False, "despawned, and not spawned again");
    }

    [Test]
    public void CoinIsCollectedAndComesBack()
    {
        Run();
        // The coin at z = 6 lies on the straight line the forward stick drives along.
        Coin coin = Object.FindObjectsOfType<Coin>().First(c => !c.isToken && c.transform.position.z == 6f);
        Do("stick 0 1", "wait 1");
        Assert.That(coin.isDed && !coin.transform.GetChild(0).gameObject.activeSelf);
        Assert.That(gm.currCoins, Is.GreaterThanOrEqualTo(1));
        Assert.That(gm.coinSound.pitch, Is.GreaterThan(gm.minCoinSoundPitch));
        // K knocks the player out; after Restart the coin must be back, be collected again within
        // 1.5 seconds and return on its own ten seconds later.
        Do("key K", "wait 3", "tap Restart", "wait 0.1");
        Assert.That(coin.isDed, Is.False);
        Do("wait 1.5");
        Assert.That(coin.isDed);
        Do("wait 10");
        Assert.That(coin.isDed, Is.False);
    }

    [Test]
    public void TokenRaisesAbilityAndComesBackAsNewType()
    {
        Run();
        Coin token = Token();
        Assert.That(token.transform.parent.name, Does.StartWith("TokenPoint"));
        // The type is forced so the effect of collecting is known; emptying it afterwards shows
        // that the token got a new type when it came back after 10.5 seconds.
        token.type = "shock";
        player.transform.position = token.transform.position;
        Do("wait 0.1");
        Assert.That(gm.shockCount, Is.EqualTo(1));
        Assert.That(Text("ShockCount"), Is.EqualTo("1"));
        Assert.That(gm.shockButton.button.interactable && token.isDed);
        token.type = "";
        Do("stick 0 1", "wait 10.5");
        Assert.That(token.isDed, Is.False);
        Assert.That(token.type, Is.AnyOf("boost", "fire", "shock", "health"));
    }

    [Test]
    public void BoostSpeedsCarUpForBoostSize()
    {
        Run();
        Do("stick 0 1", "wait 0.5");
        // The boost is granted directly so that tapping Boost has a token to spend; it scores 20
        // and lifts speed at least 5 above moveSpeed.
        gm.increaseAbility("boost");
        Do("tap Boost", "wait 1");
        Assert.That(gm.currScore, Is.EqualTo(20));
        Assert.That(player.motor.boosting);
        Assert.That(player.rb.velocity.magnitude, Is.GreaterThan(player.motor.moveSpeed + 5f));
        Assert.That(Camera.main.fieldOfView, Is.GreaterThan(65f));
        // By 3.5 seconds after the tap the boost must have ended.
        Do("wait 2.5");
        Assert.That(player.motor.boosting, Is.False);
    }

    [Test]
    public void FireSendsMissileToLockedCop()
    {
        Run();
        // A cop 15 ahead becomes the player's locked target within 0.1 seconds, which Fire needs.
        CarController cop = Cop(0f, 15f);
        Do("wait 0.1");
        Assert.That(player.currTarget, Is.SameAs(cop.transform));
        gm.increaseAbility("fire");
        Do("tap Fire", "wait 3");
        Assert.That(cop.isDed);
        Assert.That(gm.fireCount, Is.Zero);
        Assert.That(gm.currScore, Is.GreaterThanOrEqualTo(25));
        // Once the cop is hit the missile's target must be cleared, or a further Fire would be
        // held back as in FireWithoutTargetOrWithMissileInFlightKeepsToken.
        Assert.That(player.missle.target == null);
    }

    [Test]
    public void ShockwaveDamagesCopsInRangeLessWithDistance()
    {
        Run();
        CarController near = Cop(0f, 6f), far = Cop(0f, 20f);
        float distance = Vector3.Distance(near.transform.position, player.transform.position);
        gm.increaseAbility("shock");
        Do("tap Shock");
        // The shock does 20 at its center, falling linearly to nothing at 15: a cop 6 away keeps
        // 30 − 20 × 9 / 15 = 18, and the one at 20 is out of range.
        Assert.That(near.health.currHealth, Is.EqualTo(30f - 20f * (15f - distance) / 15f).Within(0.01f));
        Assert.That(far.health.currHealth, Is.EqualTo(30f));
        Assert.That(gm.currScore, Is.GreaterThanOrEqualTo(30));
        Do("wait 0.1");
        // After 0.1 seconds the near cop, ahead of the player on z, has been pushed away along +z.
        Assert.That(near.rb.velocity.z, Is.GreaterThan(0f));
    }

    [Test]
    public void ComboOfKnockOutsZoomsCamera()
    {
        Run();
        Cop(4f, 0f, 1f);
        Cop(-4f, 0f, 1f);
        Cop(0f, -4f, 1f);
        gm.increaseAbility("shock");
        // Three cops with 1 health all fall to one shock, which must start the camera zoom;
        // TwoKnockOutsDoNotZoom checks that two are not enough.
        Do("tap Shock", "wait 0.05");
        Assert.That(CameraController.main.isZooming);
    }

    [Test]
    public void GameOverSavesHighScoreAndBanksCoins()
    {
        Start("TutorialComplete\t1\nhighScore\t10\ntotalCoins\t5");
        Do("tap Play", "wait 1");
        ScoreController.main.addScore("test", 50);
        gm.increaseCurrCoin(3);
        Do("key K", "wait 0.5");
        Assert.That(MenuController.main.gameOver.activeSelf && !gm.isGameStarted);
        Assert.That((Text("FinalScore"), Text("FinalHighScore")), Is.EqualTo(("50", "50")));
        // The 50 points beat the saved high score of 10, and the 3 coins of this run are added to
        // the 5 saved ones, giving 8.
        Assert.That((PlayerPrefs.GetInt("highScore"), PlayerPrefs.GetInt("totalCoins"), PlayerPrefs.GetInt("lastScore")), Is.EqualTo((50, 8, 50)));
    }

    [Test]
    public void RestartHomeAndReload()
    {
        Run();
        Do("stick 0 1", "wait 1", "key K", "wait 0.5", "tap Restart", "wait 0.1");
        Assert.That(gm.isGameStarted && !player.isDed && MenuController.main.hud.activeSelf);
        CarController cop = Cop(20f, 20f);
        Do("key K", "wait 0.5", "tap Home", "wait 2");
        Assert.That(MenuController.main.menu.activeSelf);
        // Home must reset the player and camera rig to the origin and knock out the cops that are
        // still about.
        Assert.That(player.transform.position, Is.EqualTo(Vector3.zero));
        Assert.That(CameraController.main.transform.position, Is.EqualTo(Vector3.zero));
        Assert.That(cop.isDed);
        GameManager before = gm;
        // Quit from the pause menu reloads the scene, so a new GameManager instance takes over as
        // main.
        Do("tap Play", "tap Pause", "tap Quit", "wait 0.1");
        Assert.That(gm, Is.Not.SameAs(before));
        Assert.That(MenuController.main.menu.activeSelf);
    }

    [Test]
    public void GarageBuysAndSelectsCarsWithinCoins()
    {
        Start("TutorialComplete\t1\ntotalCoins\t150");
        // The swipe moves the garage to the next car, which costs 100, so 150 coins are enough and
        // 50 are left.
        Do("tap Garage", "swipe -200");
        Assert.That((Text("BuyLabel"), Text("Cost")), Is.EqualTo(("buy", "100")));
        Assert.That(GarageController.main.stats.data, Is.SameAs(GarageController.main.cars[1]));
        Do("tap Buy");
        Assert.That(gm.totalCoins, Is.EqualTo(50));
        Assert.That(Text("BuyLabel"), Is.EqualTo("select"));
        // Changed after buying so that the last assertion can show the selected car's data is
        // applied to the player when the run restarts.
        GarageController.main.cars[1].drag = 2f;
        Do("tap Buy");
        Assert.That(PlayerPrefs.GetInt("currCar"), Is.EqualTo(1));
        Assert.That(player.motor.moveSpeed, Is.EqualTo(24f));
        // The third car cannot be bought with 50 coins, so the coins stay and the saved purchase
        // flags read yes, yes, no.
        Do("swipe -200", "tap Buy");
        Assert.That(gm.totalCoins, Is.EqualTo(50));
        Assert.That(PlayerPrefs.GetString("purchaseData"), Does.StartWith("yyn"));
        Do("tap Back", "tap Play", "key K", "wait 0.5", "tap Restart");
        Assert.That(player.rb.drag, Is.EqualTo(2f));
    }

    [Test]
    public void SoundTogglesMuteAndAreRemembered()
    {
        Start();
        Assert.That((Text("MusicState"), Text("SfxState")), Is.EqualTo(("on", "on")));
        Do("tap Music");
        // Starting again on the same prefs file checks that the music setting was saved, with -80
        // as the muted mixer level.
        Host.Start(prefs);
        Do("wait 0.2");
        gm.mixer.GetFloat("music", out float music);
        Assert.That(music, Is.EqualTo(-80f));
        Assert.That((Text("MusicState"), Text("SfxState")), Is.EqualTo(("off", "on")));
    }

    [Test]
    public void PauseStopsTimeAndResumeGoesOn()
    {
        Run();
        Do("stick 0 1", "wait 0.5", "tap Pause");
        Vector3 at = player.transform.position;
        Do("wait 1");
        Assert.That(Time.timeScale, Is.Zero);
        // With timeScale at zero the car must not move at all during the pause.
        Assert.That(player.transform.position, Is.EqualTo(at));
        Do("tap Resume", "wait 0.5");
        Assert.That(Time.timeScale, Is.EqualTo(1f));
        Assert.That(player.transform.position, Is.Not.EqualTo(at));
    }

    [Test]
    public void CameraOrbitsEasesToGarageFollowsAndShakes()
    {
        Start();
        Transform rig = CameraController.main.transform;
        float yaw = rig.eulerAngles.y;
        Do("wait 0.5");
        // On the menu the camera orbits, so half a second must turn it by more than a degree.
        Assert.That(rig.eulerAngles.y, Is.Not.EqualTo(yaw).Within(1f));
        Do("tap Garage", "wait 2");
        Assert.That(rig.eulerAngles.y, Is.EqualTo(CameraController.main.garageRot).Within(1f));
        Do("tap Back", "tap Play", "stick 1 0", "wait 2");
        // After two seconds of driving the rig should be within 8 units of its follow point behind
        // the player.
        Assert.That(Vector3.Distance(rig.position, player.transform.position + CameraController.main.cameraFollowOffset), Is.LessThan(8f));
        player.getDamage(10f);
        Do("wait 0.2");
        // Damage to the player shakes the camera away from its rest position inside the rig.
        Assert.That(Camera.main.transform.localPosition, Is.Not.EqualTo(Vector3.zero));
    }

    [Test]
    public void DeathZoneTurnsAndKnocksOutCar()
    {
        Run();
        // The spinning hazard is found as the sphere collider tagged DeathZone.
        Transform blade = Object.FindObjectsOfType<SphereCollider>().First(c => c.tag == "DeathZone").transform;
        Vector3 was = blade.position;
        Do("wait 0.5");
        Assert.That(blade.position, Is.Not.EqualTo(was));
        player.transform.position = blade.position;
        Do("wait 0.1");
        Assert.That(player.isDed);
    }

    [Test]
    public void DebugKeysAndCheat()
    {
        Start();
        Do("tap Hack", "wait 0.1");
        // Hack sets the coin total to 10000.
        Assert.That(gm.totalCoins, Is.EqualTo(10000));
        Do("tap Play", "wait 1");
        int cops = gm.copsList.Count;
        Do("key LeftControl");
        Assert.That(gm.copsList.Count, Is.GreaterThan(cops));
        Do("key K");
        Assert.That(player.isDed);
        Do("key M");
        // M removes the saved prefs, so totalCoins is no longer there.
        Assert.That(PlayerPrefs.HasKey("totalCoins"), Is.False);
    }

    // CarController

    [Test]
    public void HitLeavingExactlyZeroHealthDoesNotKnockOut()
    {
        Run();
        CarController cop = Cop(20f, 20f, 10f);
        // Ten damage leaves exactly zero health, which must not knock the cop out; only going
        // below zero does.
        cop.getDamage(10f);
        Assert.That(cop.isDed, Is.False);
        cop.getDamage(0.5f);
        Assert.That(cop.isDed);
    }

    [Test]
    public void InTutorialAnyHitKnocksOut()
    {
        Start("");
        // The tutorial scene holds exactly one cop, and Single fails if it holds any other number.
        CarController cop = gm.copsList.Single();
        cop.getDamage(1f);
        Assert.That(cop.isDed);
    }

    [Test]
    public void HealthTokenHeals()
    {
        Run();
        // After 30 damage a health token must restore the player to full.
        player.getDamage(30f);
        Coin token = Token();
        token.type = "health";
        player.transform.position = token.transform.position;
        Do("wait 0.1");
        Assert.That(player.health.currHealth, Is.EqualTo(player.health.maxHealth));
    }

    // GameManager

    [Test]
    public void AbilityCountsStopAtThree()
    {
        Run();
        // The fourth call must not lift the count or its label past 3.
        for (int i = 0; i < 4; i++)
            gm.increaseAbility("fire");
        Assert.That(gm.fireCount, Is.EqualTo(3));
        Assert.That(Text("FireCount"), Is.EqualTo("3"));
    }

    [Test]
    public void FireWithoutTargetOrWithMissileInFlightKeepsToken()
    {
        Run();
        gm.increaseAbility("fire");
        Do("tap Fire");
        // With no locked target Fire keeps the token.
        Assert.That(gm.fireCount, Is.EqualTo(1));
        CarController cop = Cop(0f, 15f);
        Do("wait 0.1");
        // A missile that already has a target counts as in flight, so Fire must again keep the
        // token.
        player.missle.target = cop.transform;
        Do("tap Fire");
        Assert.That(gm.fireCount, Is.EqualTo(1));
    }

    // ComboController, EnemySpawner

    [Test]
    public void TwoKnockOutsDoNotZoom()
    {
        Run();
        Cop(4f, 0f, 1f);
        Cop(-4f, 0f, 1f);
        gm.increaseAbility("shock");
        Do("tap Shock", "wait 0.05");
        Assert.That(CameraController.main.isZooming, Is.False);
    }

    [Test]
    public void EnemyLevelRisesWithScore()
    {
        Run();
        var spawner = gm.GetComponent<EnemySpawner>();
        Assert.That(spawner.currLevel, Is.Zero);
        // 150 points lift the spawner to level 1.
        ScoreController.main.addScore("test", 150);
        Do("wait 0.1");
        Assert.That(spawner.currLevel, Is.EqualTo(1));
        ScoreController.main.addScore("test", 600);
        Do("wait 0.1");
        // Six cops are spawned 8 units apart at z = 40, and at least one of them must have 80
        // maximum health after the score reached 750.
        Assert.That(Enumerable.Range(0, 6).Select(i => Cop(8f * i, 40f).health.maxHealth), Does.Contain(80f));
    }
}
