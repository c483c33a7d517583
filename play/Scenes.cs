// The game's two scenes, built in code as Unity's scene files would hold them: every object that
// the scripts look up or are handed, wired as the inspector would. Meshes are blank placeholders.
using System.Linq;
using DG.Tweening;
using DynamicShadowProjector;
using EZCameraShake;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Every car is put on this layer. The spawner's carMask is 1 &lt;&lt; 8 = 256, so it sees cars
    /// only.
    /// </summary>
    public const int CarLayer = 8;

    /// <summary>
    /// Both scenes are made by Build and differ only in the tutorial flag: index 0 is the normal
    /// game and index 1 is the tutorial.
    /// </summary>
    public static void Register()
    {
        Engine.AddScene(0, () => Build(false));
        Engine.AddScene(1, () => Build(true));
    }

    /// <summary>
    /// SetParent with false keeps the local values, so x and z are relative to the parent and y is
    /// always 0. The active state is set last.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, float x = 0f, float z = 0f, bool active = true)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent, false);
        g.transform.localPosition = new Vector3(x, 0f, z);
        g.SetActive(active);
        return g;
    }

    static T Add<T>(string name, Transform parent) where T : Component, new() => Obj(name, parent).AddComponent<T>();

    static Text Label(string name, Transform parent, string text = "")
    {
        var label = Add<Text>(name, parent);
        label.text = text;
        return label;
    }

    static Button Btn(string name, Transform parent, UnityAction onClick)
    {
        var button = Add<Button>(name, parent);
        button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>
    /// The button gets a child label "&lt;name&gt;Count" starting at "0".
    /// AbilityButtonController.updateCount later rewrites this text and turns the button's
    /// interactable on only for counts above 0.
    /// </summary>
    static AbilityButtonController Ability(string name, Transform parent, UnityAction onClick)
    {
        Button button = Btn(name, parent, onClick);
        var ability = button.gameObject.AddComponent<AbilityButtonController>();
        ability.button = button;
        ability.countText = Label(name + "Count", button.transform, "0");
        return ability;
    }

    static ToggleController Toggle(string name, Transform parent, UnityAction<bool> onChanged)
    {
        // The variable is declared before it is assigned so the click lambda can capture it. The
        // lambda reads toggle only when clicked, and by then it holds the ToggleController added
        // to the same object.
        ToggleController toggle = null;
        toggle = Btn(name, parent, () => toggle.click()).gameObject.AddComponent<ToggleController>();
        toggle.label = Label(name + "State", toggle.transform);
        toggle.onChanged.AddListener(onChanged);
        return toggle;
    }

    /// <summary>
    /// Each car type gets its own blank mesh with the type's name, so the meshes of different types
    /// are separate objects.
    /// </summary>
    static CarType Type(string name, float acceleration, float speed, float steer, float health, float damage, int cost)
    {
        var type = ScriptableObject.CreateInstance<CarType>();
        type.name = name;
        type.mesh = new Mesh { name = name };
        type.accelerationSpeed = acceleration;
        type.moveSpeed = speed;
        type.steerSpeed = steer;
        type.health = health;
        type.damage = damage;
        type.cost = cost;
        return type;
    }

    static CarController Car(string name, bool isPlayer, CarType type, float x = 0f, float z = 0f)
    {
        GameObject g = Obj(name, null, x, z);
        // The tag is "Player" or "Cop", and the input component is CarInput for the player or
        // FollowerInput for cops. The drift and boost sounds and the selection object are made
        // only for the player.
        g.tag = isPlayer ? "Player" : "Cop";
        g.layer = CarLayer;
        var car = g.AddComponent<CarController>();
        var motor = g.AddComponent<CarMotor>();
        if (isPlayer) g.AddComponent<CarInput>();
        else g.AddComponent<FollowerInput>();
        var health = g.AddComponent<HealthController>();
        g.AddComponent<Rigidbody>().drag = type.drag;
        g.AddComponent<SphereCollider>().radius = 1f;
        car.mesh = g.AddComponent<MeshFilter>();
        car.mesh.mesh = type.mesh;
        health.healthBar = Add<Image>("HealthBar", g.transform);
        // Health starts full. HealthController shows the bar only while currHealth is below
        // maxHealth, so the bar starts hidden.
        health.maxHealth = health.currHealth = type.health;
        motor.accelerationSpeed = type.accelerationSpeed;
        motor.moveSpeed = type.moveSpeed;
        motor.steerSpeed = type.steerSpeed;
        motor.boostForce = 30f;
        car.damage = type.damage;
        car.isPlayer = isPlayer;
        car.knockedMaterial = new PhysicMaterial();
        car.knockForceHorizontal = 400f;
        car.knockForceVertical = 300f;
        car.knockTorque = 100f;
        car.driftThreshold = 0.3f;
        car.maxDriftThreshold = 0.6f;
        car.boostSize = 3f;
        car.shockForce = 2000f;
        car.shockRadius = 15f;
        car.smokeParticle = Add<ParticleSystem>("Smoke", g.transform);
        car.driftSmokeR = Add<ParticleSystem>("DriftSmokeR", g.transform);
        car.driftSmokeL = Add<ParticleSystem>("DriftSmokeL", g.transform);
        car.boostR = Add<ParticleSystem>("BoostR", g.transform);
        car.boostL = Add<ParticleSystem>("BoostL", g.transform);
        car.trails = Obj("Trails", g.transform).transform;
        car.trailR = Add<TrailRenderer>("TrailR", car.trails);
        car.trailL = Add<TrailRenderer>("TrailL", car.trails);
        if (isPlayer)
        {
            car.driftSound = Add<AudioSource>("DriftSound", g.transform);
            car.boostSound = Add<AudioSource>("BoostSound", g.transform);
            car.selectionEffect = Obj("Selection", g.transform).transform;
        }
        return car;
    }

    static Coin Pickup(string name, string tag, bool isToken, float retrieveSpeed, float x = 0f, float z = 0f)
    {
        GameObject g = Obj(name, null, x, z);
        g.tag = tag;
        var trigger = g.AddComponent<SphereCollider>();
        trigger.isTrigger = true;
        trigger.radius = 1f;
        var coin = g.AddComponent<Coin>();
        coin.isToken = isToken;
        coin.retrieveSpeed = retrieveSpeed;
        coin.rotateSpeed = 90f;
        Add<MeshFilter>(name + "Mesh", g.transform);
        return coin;
    }

    /// <summary>
    /// Spreads count points evenly on a circle around the origin, with x = r·sin and z = r·cos. The
    /// first point is at (0, r). With 8 points and radius 45, point 2 lies at (45, 0).
    /// </summary>
    static Transform[] Points(string name, float radius, int count)
    {
        var points = new Transform[count];
        for (int i = 0; i < count; i++)
        {
            float a = i * 2f * Mathf.PI / count;
            points[i] = Obj(name + i, null, radius * Mathf.Sin(a), radius * Mathf.Cos(a)).transform;
        }
        return points;
    }

    static void Build(bool tutorial)
    {
        // The starter type is shared three ways: it is the player's car, the first garage car and
        // the tutorial car type.
        CarType starter = Type("Starter", 40f, 20f, 4f, 100f, 1f, 0);
        CarController player = Car("Player", true, starter);

        // The garage comes before the GameManager, whose Start reads the garage's current car.
        GameObject garageCars = Obj("GarageCars");
        var garage = garageCars.AddComponent<GarageController>();
        garage.slider = Obj("Slider", garageCars.transform).transform;
        garage.meshPrefab = Engine.Prefab(Obj("CarMesh"));
        garage.meshPrefab.AddComponent<MeshFilter>();
        // Costs go 0, 100, 300 and 800. The garage's "Interceptor" is a different CarType instance
        // from the enemy type of the same name.
        garage.cars = new[] { starter, Type("Cruiser", 50f, 24f, 5f, 120f, 1.2f, 100), Type("Muscle", 60f, 28f, 5f, 150f, 1.5f, 300), Type("Interceptor", 70f, 32f, 6f, 200f, 2f, 800) };
        garage.offset = 4f;
        garage.slidingSpeed = 50f;
        garage.lerpSpeed = 0.2f;
        GameObject garageShadow = Obj("GarageShadow");
        garage.shadow = garageShadow.AddComponent<DrawTargetObject>();

        GameObject rig = Obj("CameraRig");
        var cam = rig.AddComponent<CameraController>();
        cam.cameraHolder = Obj("CameraHolder", rig.transform).transform;
        // The camera is a child of the holder and carries CameraShaker, so shakes offset it
        // locally within the holder.
        GameObject camera = Obj("Main Camera", cam.cameraHolder);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraShaker>();
        cam.target = player.transform;
        cam.verticalLimit = 80f;
        cam.horizontalLimit = 60f;
        cam.orbitSpeed = 10f;
        cam.garageRot = 150f;
        cam.isOrbitting = true;
        cam.lerpSpeed = 5f;
        cam.boostingEffectFOV = 75f;
        cam.fovLerpSpeed = 3f;
        cam.cameraOrbitOffset = new Vector3(0f, 6f, -8.6f);
        cam.cameraFollowOffset = new Vector3(0f, 17f, -24f);
        cam.targetZoom = 1f;
        cam.offsetLerpSpeed = 2f;
        cam.offsetAmount = 5f;
        cam.zoomEnterEaseType = Ease.OutQuad;
        cam.cameraAnimationEaseType = Ease.InOutSine;

        // The UI: screens switched by MenuController and the buttons' onClick, managers on the canvas.
        GameObject canvas = Obj("Canvas");
        Add<Joystick>("Joystick", canvas.transform);
        // The menu starts hidden only in the tutorial, and every other screen starts hidden.
        // MenuController switches the menu, HUD and game-over screens, while the pause and garage
        // screens are switched by the button lambdas below.
        GameObject menu = Obj("Menu", canvas.transform, active: !tutorial);
        GameObject hud = Obj("HUD", canvas.transform, active: false);
        GameObject pause = Obj("PauseScreen", canvas.transform, active: false);
        GameObject over = Obj("GameOver", canvas.transform, active: false);
        GameObject garageScreen = Obj("GarageScreen", canvas.transform, active: false);

        Btn("Play", menu.transform, () => GameManager.main.startGame());
        // Back undoes each step of this: it hides the garage screen, shows the menu and the
        // player, and clears isGarage.
        Btn("Garage", menu.transform, () => { menu.SetActive(false); garageScreen.SetActive(true); GameManager.main.hidePlayer(); cam.isGarage = true; });
        Btn("Hack", menu.transform, () => GameManager.main.hackGame());

        // The pause screen's visibility is set here, next to the GameManager calls, not by
        // MenuController.
        Btn("Pause", hud.transform, () => { GameManager.main.pauseGame(); pause.SetActive(true); });
        Btn("Resume", pause.transform, () => { GameManager.main.resumeGame(); pause.SetActive(false); });
        Btn("Quit", pause.transform, () => GameManager.main.restartGame());
        Btn("Restart", over.transform, () => GameManager.main.instantRestart());
        Btn("Home", over.transform, () => { over.SetActive(false); menu.SetActive(true); GameManager.main.initMenuView(); });

        // The buy label is a child of the Buy button and starts as "selected". The click goes
        // through GarageController.main.
        garage.buyButtonText = Label("BuyLabel", Btn("Buy", garageScreen.transform, () => GarageController.main.buyButtonPressed()).transform, "selected");
        // The cost label sits inside a panel that starts inactive.
        garage.carCostText = Label("Cost", Obj("CostPanel", garageScreen.transform, active: false).transform);
        Btn("Back", garageScreen.transform, () => { garageScreen.SetActive(false); menu.SetActive(true); GameManager.main.showPlayer(); cam.isGarage = false; });
        // StatsController divides each stat by its maximum over garage.cars. The Starter's
        // acceleration of 40 over the maximum 70 fills about 0.57 of the bar, and its speed of 20
        // over 32 fills 0.625.
        var stats = garage.stats = garageScreen.AddComponent<StatsController>();
        stats.acceleration = Add<Image>("Acceleration", garageScreen.transform);
        stats.speed = Add<Image>("Speed", garageScreen.transform);
        stats.steering = Add<Image>("Steering", garageScreen.transform);
        stats.health = Add<Image>("Health", garageScreen.transform);
        stats.damage = Add<Image>("Damage", garageScreen.transform);

        var overlay = Add<Image>("Overlay", canvas.transform);
        // The overlay starts fully transparent. BlackContoller eases its alpha toward targetAlpha
        // at a fade speed of 5 per unscaled second.
        overlay.color = new Color(0f, 0f, 0f, 0f);
        var black = overlay.gameObject.AddComponent<BlackContoller>();
        black.overlay = overlay;
        black.fadeSpeed = 5f;

        var menus = canvas.AddComponent<MenuController>();
        menus.menu = menu;
        menus.hud = hud;
        menus.gameOver = over;
        var music = canvas.AddComponent<MusicController>();
        music.menuMusic = Add<AudioSource>("MenuMusic", canvas.transform);
        music.gameMusic = Add<AudioSource>("GameMusic", canvas.transform);
        music.siren = Add<AudioSource>("Siren", canvas.transform);
        var audio = canvas.AddComponent<AudioManager>();
        // AudioManager finds sounds by object name, so these names are the keys that Play accepts.
        audio.sounds = new[] { "explosionBig", "crash", "shockwave", "garageNext", "select", "purchase" }.Select(n => Add<AudioSource>(n, canvas.transform)).ToArray();
        var particles = canvas.AddComponent<ParticleManager>();
        // ParticleManager plays effects by index, so this order defines the indices: 0 is
        // Explosion and 7 is HealthToken.
        particles.effects = new[] { "Explosion", "Spark", "ShockToken", "TokenTaken", "FireToken", "Shockwave", "CoinEffect", "HealthToken" }
            .Select(n => Engine.Prefab(Obj(n)).AddComponent<ParticleSystem>()).ToArray();
        var score = canvas.AddComponent<ScoreController>();
        score.scoreText = Label("Score", hud.transform);
        score.titleText = Label("ScoreTitle", hud.transform);

        // Each frame, the nearest cop within 30 units that is not knocked out becomes the player's
        // currTarget.
        Obj("Radar").AddComponent<RadarController>().range = 30f;
        var missile = Obj("Missile").AddComponent<MissleContoller>();
        missile.speed = 40f;
        // The missile object stays active, and its body is shown only from Attack until it
        // arrives.
        missile.body = Obj("MissileBody", missile.transform, active: false);

        // The world: ground, walls, a turning death zone and props.
        Obj("Ground").tag = "Ground";
        // Four walls sit 50 units out on each axis, each 100 long, 2 thick and 4 high, enclosing a
        // 100 by 100 square around the origin.
        foreach (var (x, z, w, d) in new[] { (0f, 50f, 100f, 2f), (0f, -50f, 100f, 2f), (50f, 0f, 2f, 100f), (-50f, 0f, 2f, 100f) })
            Obj("Wall", null, x, z).AddComponent<BoxCollider>().size = new Vector3(w, 4f, d);
        var deathZone = Obj("DeathZone", null, -25f, 25f).AddComponent<DeathZone>();
        deathZone.transToRotate = deathZone.transform;
        deathZone.rotateSpeed = 45f;
        // The blade sits 8 units along its parent's local x, so turning the parent swings the
        // blade around (-25, 25).
        GameObject blade = Obj("Blade", deathZone.transform, 8f);
        blade.tag = "DeathZone";
        blade.AddComponent<SphereCollider>().radius = 2f;
        // ObjectStorer records these props in its Awake and puts them back for each run.
        var props = new[] { Obj("Barrel", null, 10f, 10f), Obj("Barrel", null, -12f, -6f), Obj("Cone", null, 14f, -14f) };
        foreach (var prop in props)
        {
            prop.AddComponent<Rigidbody>().drag = 1f;
            prop.AddComponent<BoxCollider>();
        }

        // Enemy types cost nothing and are weaker than garage cars, with health 30, 50 and 80.
        CarType[] enemyTypes = { Type("Patrol", 35f, 18f, 3f, 30f, 1f, 0), Type("Interceptor", 45f, 22f, 4f, 50f, 1.5f, 0), Type("Swat", 50f, 24f, 4f, 80f, 2f, 0) };
        // A cop is built at the origin and registered as a prefab, and the spawner copies it from
        // there.
        CarController cop = Car("Cop", false, enemyTypes[0]);
        Engine.Prefab(cop.gameObject);

        GameObject managers = Obj("GameManager");
        // GameManager, EnemySpawner, ComboController and ObjectStorer all share one object.
        var gm = managers.AddComponent<GameManager>();
        var spawner = managers.AddComponent<EnemySpawner>();
        var combo = managers.AddComponent<ComboController>();
        var storer = managers.AddComponent<ObjectStorer>();
        gm.isTutorial = tutorial;
        gm.tutorialCarType = starter;
        gm.mixer = new AudioMixer();
        gm.pitchMult = 1f;
        gm.lowpassMax = 22000f;
        gm.lowpassMin = 800f;
        gm.garageCars = garageCars;
        gm.garageShadow = garageShadow;
        gm.slowGameWhenPausing = true;
        gm.targetTime = 1f;
        gm.timeShiftSpeed = 4f;
        gm.slowedTimeSpeed = 0.2f;
        // The lambdas read GameManager.main only when clicked, not while the scene is built.
        gm.boostButton = Ability("Boost", hud.transform, () => GameManager.main.useBoost());
        gm.fireButton = Ability("Fire", hud.transform, () => GameManager.main.useFire());
        gm.shockButton = Ability("Shock", hud.transform, () => GameManager.main.useShock());
        gm.fireTokenMesh = new Mesh { name = "fire" };
        gm.boostTokenMesh = new Mesh { name = "boost" };
        gm.shockTokenMesh = new Mesh { name = "shock" };
        gm.healthTokenMesh = new Mesh { name = "health" };
        gm.currCoinsText = Label("Coins", canvas.transform);
        gm.scoreText = Label("LastScore", menu.transform);
        gm.hScoreText = Label("HighScore", menu.transform);
        gm.scoreText2 = Label("FinalScore", over.transform);
        gm.hScoreText2 = Label("FinalHighScore", over.transform);
        gm.scoreboard = score;
        gm.musicToggle = Toggle("Music", menu.transform, on => GameManager.main.openMusic(on));
        gm.sfxToggle = Toggle("Sfx", menu.transform, on => GameManager.main.openSFX(on));
        gm.coinSound = Add<AudioSource>("CoinSound", managers.transform);
        gm.coinSoundResetTime = 1f;
        gm.maxCoinSoundPitch = 2f;
        gm.minCoinSoundPitch = 1f;
        gm.coinSoundIncreaseSpeed = 0.1f;
        gm.comboController = combo;
        spawner.levelMaxScores = new[] { 100, 300, 600 };
        spawner.carMask = 1 << CarLayer;
        spawner.checkRadius = 3f;
        // Eight spawn points lie on a circle of radius 45, inside the walls at 50.
        spawner.spawnPoints = Points("CopSpawn", 45f, 8);
        spawner.enemyPrefab = cop.transform;
        spawner.spawnTime = 3f;
        spawner.spawnTimeRandomness = 1f;
        spawner.enemyTypes = enemyTypes;
        combo.lastTimeKilledLimitTime = 20f;
        combo.minComboCount = 3;
        // The storer gets the three props made above.
        storer.objects = props.Select(p => p.transform).ToArray();

        // The coins sit at z = 6 + 4i, which gives (0, 6), (0, 10) and (0, 14). A fourth coin is
        // at (-10, -10).
        for (int i = 0; i < 3; i++)
            Pickup("Coin", "Coin", false, 10f, 0f, 6f + 4f * i);
        Pickup("Coin", "Coin", false, 10f, -10f, -10f);

        if (tutorial)
        {
            // The tutorial: fixed tokens, one cop parked within the radar's range, no spawning.
            string[] types = { "boost", "fire", "shock" };
            for (int i = 0; i < types.Length; i++)
                Pickup("Token", "Token", true, -1f, -8f + 8f * i, 5f).type = types[i];
            // This cop is a plain scene object, separate from the prefab, parked 22 units from the
            // origin.
            Car("Cop", false, enemyTypes[0], 0f, 22f);
            Obj("Tutorial").AddComponent<TutorialManager>().endDelay = 1f;
        }
        else
        {
            var tokens = Obj("CoinSpawner").AddComponent<CoinSpawner>();
            // Four token points lie on a circle of radius 18, at (0, 18), (18, 0), (0, -18) and
            // (-18, 0).
            tokens.spawnPoints = Points("TokenPoint", 18f, 4);
            // The token prefab sets no type.
            Coin token = Pickup("Token", "Token", true, 10f);
            Engine.Prefab(token.gameObject);
            tokens.tokenPrefab = token.transform;
            tokens.tokenSpawnTime = 10f;
            tokens.tokenSpawnRandomness = 3f;
        }
    }
}
