/*
 * Runs one car, either the player or a pooled cop, chosen by isPlayer. firstTimeInit caches
 * components and default drag and material once, setStats applies a CarType, and init resets the
 * car for a new run and registers cops with GameManager. Each frame, Update measures drift from
 * the angle between velocity and heading, counts down boost time, and starts or stops effects only
 * when these states change. Collisions turn into damage through getDamage, and death goes die to
 * getKnocked, which updates score and game state, frees physics drag, and launches the wreck.
 * Knocked cops return to the pool after five seconds.
 */
using System.Collections.Generic;
using EZ_Pooling;
using DG.Tweening;
using UnityEngine;

public class CarController : MonoBehaviour  
{
    public bool isPlayer;
    /// <summary>
    /// Guards firstTimeInit so the component lookups and default captures run once, whichever of
    /// init or setStats calls it first.
    /// </summary>
    bool isFirstTime = true;
    public bool isDed = false;

    int spawnID;
    
    [Header("Player Only Stuff")]
    public Transform currTarget;

    
    [Space]
    public Transform selectionEffect;

    [Header("Stats")]
    public float damage;

    [Header("Public Vars")]
    public AudioSource driftSound;
    public AudioSource boostSound;

    [Space]
    public Transform trails;
    public TrailRenderer trailR;
    public TrailRenderer trailL;

    public MeshFilter mesh;

    public float knockForceHorizontal;
    public float knockForceVertical;
    public float knockTorque;

    public PhysicMaterial knockedMaterial;
    PhysicMaterial defaultMaterial;

    float defaultDrag;

    public float driftThreshold;
    public float maxDriftThreshold;

    public float boostSize;

    [Header("Shock Wave")]
    public float shockForce;
    public float shockRadius;

    [Header("Particles")]
    public ParticleSystem smokeParticle;
    public ParticleSystem driftSmokeR;
    public ParticleSystem driftSmokeL;
    public ParticleSystem boostR;
    public ParticleSystem boostL;

    [Space]
    bool isDrifting = false;
    bool memDrifting = false;
    bool memBoosting = false;
    /// <summary>
    /// Seconds of boost left. startBoosting sets it to boostSize and Update counts it down, so a
    /// pickup during a boost restarts the full duration.
    /// </summary>
    float currBoost;
    public float rotationDifference;

    float currSpeed;

    [HideInInspector] public Collider col;

    [HideInInspector] public CarMotor motor;
    [HideInInspector] public HealthController health;
    [HideInInspector] public Rigidbody rb;

    [HideInInspector] public MissleContoller missle;

    public CarInput playerInput;
    [HideInInspector] public FollowerInput enemyInput;

    Vector2 lastVelocity;

    void Start()
    {
        // Runs init only if it has not already been called.
        if(!inited)
            init();
    }
    void firstTimeInit()
    {
        if (!isFirstTime)
            return;

        isFirstTime = false;

        if(isPlayer)
            missle = FindObjectOfType<MissleContoller>();

        motor = GetComponent<CarMotor>();
        health = GetComponent<HealthController>();
        rb = GetComponent<Rigidbody>();
        col = GetComponent<Collider>();
        if(isPlayer)
            playerInput = GetComponent<CarInput>();
        else
            enemyInput = GetComponent<FollowerInput>();

        // Captured once, the drag then set by setStats, so init can restore them after getKnocked
        // swaps the material and zeroes the drag.
        defaultMaterial = col.material;
        defaultDrag = rb.drag;
    }
    public void reset()
    {
        transform.position = Vector3.zero;
        rb.velocity = Vector3.zero;
        rb.angularVelocity = Vector3.zero;

    }
    bool inited;
    /// <summary>
    /// Cleared by init so the next Update runs lateInit once.
    /// </summary>
    bool afterInit = false;
    public void init()
    {
        // Cops are registered on every init; getKnocked removes them again.
        if (!isPlayer)
            GameManager.main.copsList.Add(this);
        
        afterInit = false;
        inited = true;
        firstTimeInit();
        if (!isPlayer)
            isDed = false;

        if(isPlayer)
            gameObject.tag = "Player";
        else
            gameObject.tag = "Cop";

        // Reattaches the trails that getKnocked leaves in the world.
        if (!isPlayer)
            getTrails();

        boostL.Stop();
        boostR.Stop();
        currBoost = 0f;
        motor.boosting = false;

        smokeParticle.Stop();
        // The smoke is reparented because despawn detaches it.
        smokeParticle.transform.parent = transform;
        smokeParticle.transform.localPosition = Vector3.zero;
        smokeParticle.transform.localEulerAngles = Vector3.zero;

        driftSmokeL.Stop();
        driftSmokeR.Stop();
        if(isPlayer)
            driftSound.Pause();

        health.currHealth = health.maxHealth;
        health.kill();
        // Undoes the zero drag and knocked material from getKnocked, using the values captured in
        // firstTimeInit or set by setStats.
        rb.drag = defaultDrag;
        col.material = defaultMaterial;

    }
    public void ReturnToCenter()
    {
        // Kinematic, so physics does not fight the one-second tweens; FreePlayer turns physics
        // back on.
        rb.isKinematic = true;
        transform.DOMove(Vector3.zero, 1f).SetEase(Ease.InOutSine);
        transform.DORotate(Vector3.zero, 1f).SetEase(Ease.InOutSine);
    }
    public void FreePlayer()
    {
        rb.isKinematic = false;
    }
    public void getTrails()
    {
        trails.parent = transform;
        trails.localPosition = Vector3.zero;
        trails.localEulerAngles = Vector3.zero;

    }
    public void die()
    {
        // Prevents a car that is already knocked from being knocked again by later hits.
        if (isDed)
            return;
        
        ParticleManager.main.play(transform.position, Vector3.zero, 0);
        getKnocked();
    }
    public void getKnocked()
    {
        if (isPlayer)
        {
            AudioManager.main.Play("explosionBig");
            GameManager.main.endGame();
            // Parks the target marker below the scene to hide it.
            selectionEffect.position = Vector3.up * -5f;
        }
        else
        {
            AudioManager.main.Play("crash");
            GameManager.main.increaseCurrCoin(1);
        }

        inited = false;

        if (!isPlayer)
        {
            if(!GameManager.main.isTutorial)
                ScoreController.main.addScore("Police Knocked", (int)health.maxHealth);
            GameManager.main.OnCopKilled(this);
            GameManager.main.copsList.Remove(this);

            // Clears the player's lock if it points at this cop, so fireMissle no longer aims at
            // it.
            if (GameManager.main.player.currTarget == transform)
            {
                GameManager.main.player.currTarget = null;
            }

            // Tutorial cops stay in the scene; other cops return to the pool after five seconds.
            if(!GameManager.main.isTutorial)
                Invoke("despawn", 5f);

            EZCameraShake.CameraShaker.Instance.ShakeOnce(1f, 4f, 0f, 2f);
        }
        else
        {
            EZCameraShake.CameraShaker.Instance.ShakeOnce(2f, 3f, 0f, 2f);
        }
        if (health)
        {
            health.kill();
        }
        // Set before the launch, so getDamage and die ignore this car from here on.
        isDed = true;

        // The Knocked tag makes the player's Update hide the marker when this car is the target.
        tag = "Knocked";
        
        driftSmokeL.Stop();
        driftSmokeR.Stop();
        if(isPlayer)
            driftSound.Pause();
        boostL.Stop();
        boostR.Stop();
        // Detached trails stay in the world; getTrails reattaches them on a cop's next init.
        trails.parent = null;

        rb.drag = 0f;
        col.material = knockedMaterial;

        // A random horizontal push within ±knockForceHorizontal on x and z with a fixed upward
        // part, plus random spin on all three axes.
        Vector3 force = new Vector3(Random.Range(-knockForceHorizontal, knockForceHorizontal), knockForceVertical, Random.Range(-knockForceHorizontal, knockForceHorizontal));
        Vector3 torque = new Vector3(Random.Range(-knockTorque, knockTorque), Random.Range(-knockTorque, knockTorque), Random.Range(-knockTorque, knockTorque));
        rb.AddForce(force);
        rb.AddTorque(torque);
        smokeParticle.Play();
    }
    public void setStats(CarType data)
    {
        firstTimeInit();

        mesh.mesh = data.mesh;
        rb.drag = data.drag;
        // This also becomes the drag that init restores after a knock.
        defaultDrag = data.drag;
        health.maxHealth = data.health;
        health.currHealth = data.health;
        motor.accelerationSpeed = data.accelerationSpeed;
        motor.moveSpeed = data.moveSpeed;
        motor.steerSpeed = data.steerSpeed;
        damage = data.damage;  
    }
    void lateInit()
    {
        // Drops trail points left from where the car was before it was placed.
        trailL.Clear();
        trailR.Clear();
    }
    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Token")
        {
            Coin coin = col.gameObject.GetComponent<Coin>();
            if (isPlayer)
            {
                // A health token refills the player. The token's own isDed flag keeps it from
                // being collected twice.
                if (coin.type == "health")
                {
                    health.currHealth = health.maxHealth;
                }
                if (coin.isDed == false)
                {
                    coin.collect(true);
                    EZCameraShake.CameraShaker.Instance.ShakeOnce(.8f, 7f, 0f, 1f);
                }

            }
            else
            {
                // Cops react only to boost tokens.
                if (coin.type == "boost")
                {
                    startBoosting();
                    coin.collect(false);
                }
            }
        }
        else if(col.gameObject.tag == "Coin")
        {
            if(isPlayer)
                if (!isDed && GameManager.main.isGameStarted)
                    col.gameObject.GetComponent<Coin>().collect(true);
        }
    }
    void OnCollisionEnter(Collision col)
    {
        if (!GameManager.main.isGameStarted)
            return;

        // Every contact plays effect 1 at the first contact point, ground hits included.
        ParticleManager.main.play(col.contacts[0].point, Vector3.zero, 1);
        if(col.gameObject.tag == "Ground")
        {
            if(isPlayer)
                EZCameraShake.CameraShaker.Instance.ShakeOnce(.5f, 5f, 0f, 1f);

            return;
        }

        if (col.gameObject.tag == "Untagged")
        {
            // Untagged objects cost the relative speed. A cop's hit scales that speed by the cop's
            // damage, so speed 10 with damage 0.5 costs 5.
            getDamage(col.relativeVelocity.magnitude);
        }
        if (col.gameObject.tag == "Cop")
        {
            getDamage(col.relativeVelocity.magnitude * col.gameObject.GetComponent<CarController>().damage);
        }
        // These checks are separate ifs, so a death zone kills no matter how much damage was
        // taken.
        if(col.gameObject.tag == "DeathZone")
        {
            die();
        }
    }
    
    public void fireMissle()
    {
        if (currTarget)
        {
            CarController targetCar = currTarget.GetComponent<CarController>();
            if (targetCar)
            {
                // A target without a CarController is still fired at; only a knocked car is
                // skipped.
                if (targetCar.isDed)
                    return;
            }
            missle.transform.position = transform.position;
            missle.Attack(currTarget);
        }
    }
    public void shockWave()
    {
        ParticleManager.main.play(transform.position + Vector3.up * .5f, 5);
        AudioManager.main.Play("shockwave");
        // Explosion receives the car's radius and force; the last argument is fixed.
        GameManager.main.Explosion(transform.position, shockRadius, shockForce, 20f);
    }
    public void startBoosting()
    {
        currBoost = boostSize;
        if(isPlayer)
            boostSound.Play();

    }
    public void getDamage(float dmg)
    {
        if (isDed)
            return;

        // Shakes only for the player, and only above 2 damage.
        if(isPlayer && dmg > 2f)
            EZCameraShake.CameraShaker.Instance.ShakeOnce(.5f, 5f, 0f, 1f);

        if (!GameManager.main.isTutorial)
        {
            ScoreController.main.addScore("", (int)dmg);
        }
        else
        {
            // In the tutorial any hit is lethal. die runs here, and when the subtraction below
            // takes health under zero, the second die returns at once because isDed is already
            // set.
            health.currHealth = 0f;
            die();
        }
        health.currHealth -= dmg;
        // Only strictly negative health kills. With 5 health, a 5-damage hit leaves 0 and the car
        // survives, while 5.1 damage clamps health to 0 and the car dies.
        if (health.currHealth < 0f)
        {
            health.currHealth = 0f;
            die();
        }
        else if (isPlayer && dmg > 5f)
        {
            AudioManager.main.Play("crash");
        }
    }
    public void despawn()
    {
        // The smoke is detached so it is not pooled with the car; init reparents it.
        smokeParticle.transform.parent = null;
        smokeParticle.Stop();

        if(!isPlayer)
            EZ_PoolManager.Despawn(transform);
    }
    private void Update()
    {
        // Runs on the first frame after each init.
        if (!afterInit)
        {
            lateInit();
            afterInit = true;
        }
        if (isDed)
        {
            currSpeed = 0f;
            // Holds the smoke at a fixed world rotation however the wreck tumbles.
            smokeParticle.transform.eulerAngles = new Vector3(-90f, 0f, 0f);
        }
        else
        {
            if ( isPlayer)
            {
                if (currTarget && currTarget.tag != "Knocked")
                {
                    selectionEffect.position = currTarget.position;
                }
                else
                {
                    selectionEffect.position = Vector3.up * -5f;
                }
            }

            currSpeed = rb.velocity.magnitude;
            if (currSpeed > 1f)
            {
                // The z of the cross product between the travel direction and the heading, as
                // returned by toVector2. Below speed 1 it is forced to 0, so a nearly stopped car
                // never counts as drifting.
                rotationDifference = Vector3.Cross(rb.velocity.toVector2().normalized, transform.forward.toVector2()).z;
            }
            else
            {
                rotationDifference = 0f;
            }

            isDrifting = Mathf.Abs(rotationDifference) > driftThreshold;

            if (isDrifting && isPlayer)
            {
                // Volume grows with how far past the threshold the drift is: threshold 0.3, max
                // 0.5 and a difference of 0.55 give 0.5.
                driftSound.volume = (Mathf.Abs(rotationDifference) - driftThreshold) / maxDriftThreshold;
            }

            // Comparing with last frame's mem flags starts and stops effects only on transitions.
            if (!memDrifting && isDrifting)
            {
                driftSmokeL.Play();
                driftSmokeR.Play();
                if(isPlayer)
                    driftSound.Play();
            }
            else if (memDrifting && !isDrifting)
            {
                driftSmokeL.Stop();
                driftSmokeR.Stop();
                if(isPlayer)
                    driftSound.Pause();
            }
            if (currBoost > 0f)
            {
                currBoost -= Time.deltaTime;
                motor.boosting = true;
            }
            else
            {
                if (motor.boosting && isPlayer)
                {
                    // Stops the boost sound only on the frame the boost runs out.
                    boostSound.Stop();
                }
                motor.boosting = false;
            }

            // Feeds the camera's wider boost FOV and closer zoom.
            if(isPlayer)
                CameraController.main.boostingEffect = motor.boosting;

            if (!memBoosting && motor.boosting)
            {
                boostL.Play();
                boostR.Play();
            }
            else if (memBoosting && !motor.boosting)
            {
                boostL.Stop();
                boostR.Stop();
            }
        }
        memDrifting = isDrifting;
        memBoosting = motor.boosting;

    }

}
