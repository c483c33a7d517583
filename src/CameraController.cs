/*
 * Drives a camera rig where this transform carries position and yaw and the child cameraHolder
 * carries the tilt and offset. It has two modes: while isOrbitting it circles the origin or turns
 * to a garage angle, and otherwise it follows target with a look-ahead from the player's joystick.
 * gameStarting and gameEnded tween between the two modes and set isAnimating, which holds back
 * FixedUpdate's placement until the root move finishes. ZoomToPos tweens toward a point and pauses
 * following for a while. Boosting widens the FOV and shortens the follow distance, and Update
 * clamps the rig's x and z every frame.
 */
using UnityEngine;
using DG.Tweening;

public class CameraController : MonoBehaviour
{

    [Space]
    public float verticalLimit = 71f;
    public float horizontalLimit = 100f;

    /// <summary>
    /// Multiplier on cameraFollowOffset in follow mode, eased toward targetZoom each fixed step; a
    /// value of 0.7 brings the camera to 70% of the offset distance.
    /// </summary>
    float zoom = 1f;
    public float zoomSpeed = 0.2f;
    public float zoomIdle = 0.1f;

    public bool isOrbitting = false;
    public bool isGarage = false;
    
    [Space]
    public float orbitSpeed;
    public float garageRot = 0f;

    [Space]
    public Transform target;
    public float lerpSpeed;

    Camera cam;
    /// <summary>
    /// While orbiting, the holder carries the orbit offset and the 35° tilt; while following, it is
    /// zeroed and the root takes the tilt instead.
    /// </summary>
    public Transform cameraHolder;

    public bool boostingEffect = false;
    public float boostingEffectFOV;
    public float fovLerpSpeed;
    float defFOV;

    [Space]
    public Vector3 cameraOrbitOffset;
    public Vector3 cameraFollowOffset;

    [Space]
    public float targetZoom;

    [Header("Offset")]
    public float offsetLerpSpeed;
    public float offsetAmount;
    Vector3 currOffset;

    [Header("Combo zooming")]
    public bool isZooming;
    public Ease zoomEnterEaseType;

    [Header("Other")]
    public float cameraReturnDelay = 1f;
    public float cameraAnimationSpeed = 0.12f;
    public Ease cameraAnimationEaseType;
    bool isAnimating = false;

    public static CameraController main;
    void Awake()
    {
        main = this;
    }
    void Start()
    {
        cam = Camera.main;
        defFOV = cam.fieldOfView;
    }
    public void ZoomToPos(Vector3 pos)
    {
        if (!GameManager.main.isGameStarted)
            return;

        print("zooming to pos " + pos);
        transform.DOMove(pos + cameraFollowOffset, zoomSpeed).SetEase(zoomEnterEaseType);
        // Cancelling first restarts the timer on repeated calls. With zoomSpeed 0.2 and zoomIdle
        // 0.1, following resumes 0.3 s after the last call.
        CancelInvoke("ReturnToFollow");
        Invoke("ReturnToFollow", zoomIdle + zoomSpeed);
        // While this is set, FixedUpdate skips its follow lerp, so the tween owns the position.
        isZooming = true;
        
    }
    public void ReturnToFollow()
    {
        isZooming = false;
    }
    public void gameStarting()
    {
        isOrbitting = false;
        isAnimating = true;
        // Only this tween clears isAnimating; the other three share its duration and ease, so they
        // end together with it.
        transform.DOMove(cameraFollowOffset, cameraAnimationSpeed).SetEase(cameraAnimationEaseType).OnComplete(OnAnimationComplete);
        cameraHolder.DOLocalMove(Vector3.zero, cameraAnimationSpeed).SetEase(cameraAnimationEaseType);
        transform.DORotate(new Vector3(35f, 0f, 0f), cameraAnimationSpeed).SetEase(cameraAnimationEaseType);
        cameraHolder.DOLocalRotate(Vector3.zero, cameraAnimationSpeed).SetEase(cameraAnimationEaseType);
    }
    public void gameEnded()
    {
        isOrbitting = true;
        isAnimating = true;
        // Runs six times slower and after a delay: with the defaults the return starts after 1 s
        // and lasts 0.72 s.
        transform.DOMove(Vector3.zero, cameraAnimationSpeed * 6).SetEase(cameraAnimationEaseType).OnComplete(OnAnimationComplete).SetDelay(cameraReturnDelay);
        cameraHolder.DOLocalMove(cameraOrbitOffset, cameraAnimationSpeed * 6).SetEase(cameraAnimationEaseType).SetDelay(cameraReturnDelay);
        transform.DORotate(Vector3.zero, cameraAnimationSpeed * 6).SetEase(cameraAnimationEaseType).SetDelay(cameraReturnDelay);
        cameraHolder.DOLocalRotate(new Vector3(35f, 0f, 0f), cameraAnimationSpeed * 6).SetEase(cameraAnimationEaseType).SetDelay(cameraReturnDelay);

    }
    void OnAnimationComplete()
    {
        isAnimating = false;
    }
    void Update()
    {
        // Keeps x within ±horizontalLimit and z no lower than -verticalLimit, leaving y free; with
        // the default 71, z = -80 becomes -71.
        transform.position = new Vector3(Mathf.Clamp(transform.position.x, -horizontalLimit, horizontalLimit), transform.position.y, Mathf.Clamp(transform.position.z, -verticalLimit, 100000f));
    }
    void FixedUpdate()
    {
        if (!target)
            return;

        float fovTarget = boostingEffect ? boostingEffectFOV : defFOV;
        if (GameManager.main.isGameStarted)
            targetZoom = boostingEffect ? .7f : 1f;

        // In FixedUpdate, Time.deltaTime is the fixed step. With fovLerpSpeed 5 and a 0.02 s step,
        // each call closes 10% of the remaining gap.
        cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, fovTarget, fovLerpSpeed * Time.deltaTime);
        zoom = Mathf.Lerp(zoom, targetZoom, fovLerpSpeed * Time.deltaTime);
        // FOV and zoom keep easing during tweens, but placement waits so it cannot override them.
        if (isAnimating)
            return;

        if (isOrbitting)
        {
            transform.position = Vector3.zero;

            if (isGarage)
            {
                // Eases the yaw 10% toward garageRot on each fixed step, going the shorter way
                // around.
                transform.eulerAngles = new Vector3(0f, Mathf.LerpAngle(transform.localEulerAngles.y, garageRot, .1f), 0f);
            }
            else
            {
                // Strips pitch and roll while keeping yaw, then spins the rig by orbitSpeed
                // degrees per second around the origin.
                transform.eulerAngles = new Vector3(0f, transform.eulerAngles.y, 0f);
                cameraHolder.localEulerAngles = new Vector3(35f, 0f, 0f);
                transform.Rotate(0f, orbitSpeed * Time.deltaTime, 0f);
            }

            cameraHolder.localPosition = cameraOrbitOffset;
        }
        else
        {
            cameraHolder.localPosition = Vector3.zero;
            transform.eulerAngles = new Vector3(35f, 0f, 0f);

            cameraHolder.localEulerAngles = Vector3.zero;

            Vector3 targetPos = target.position + (cameraFollowOffset * zoom);
            // The joystick look-ahead is smoothed into currOffset, so the camera leans toward
            // where the player steers.
            Vector3 offset = (GameManager.main.player.playerInput.joystickInput * offsetAmount).toVector3();

            currOffset = Vector3.Lerp(currOffset, offset, offsetLerpSpeed * Time.deltaTime);
            if(!isZooming)
                transform.position = Vector3.Lerp(transform.position, targetPos + currOffset, lerpSpeed * Time.deltaTime);
        }
    }

    public bool inSight(Vector3 pos)
    {
        Vector3 screenPos = cam.WorldToViewportPoint(pos);
        // Viewport coordinates run 0..1 across the screen, and points exactly on an edge or behind
        // the camera count as out of sight.
        if (screenPos.z > 0f && screenPos.x < 1f && screenPos.x > 0f && screenPos.y < 1 && screenPos.y > 0f)
        {
            return true;
        }
        return false;
    }
}
