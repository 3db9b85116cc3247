/*
 * Controls a fishing cast. SetTargetPosition places Target behind this transform according to the
 * charge. Launch sends Projectile along a ballistic arc to that point, and while launched the line
 * is redrawn each frame and a hooked lure drifts sideways. Return reels Projectile back along
 * curves. If CatchFish was called, the fish sprite is detached, flown to a mid point and then to
 * an end point, revealed through a shader float, and its name is shown. Pressing Move or Interact
 * during the reveal switches to a short fast display. ResetCatchedFish returns the sprite,
 * projectile, hook and line to rest; it runs on launch, on skip and after the input wait that
 * follows a return.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using DG.Tweening;

public class FishingLine : MonoBehaviour
{
    [SerializeField]
    private float tensionRandom = 0.15f;
    [SerializeField]
    private float returnSpeed = 1f;
    [SerializeField]
    private float launchDistance = 0.5f;
    [SerializeField]
    private float yOffset = 0.1f;

    [SerializeField]
    private float firingAngle = 45.0f;
    [SerializeField]
    private float gravity = 9.8f;

    [SerializeField]
    private float hookNormalSpeed = 2.5f;

    [SerializeField]
    private float hookTensionSpeed = 2.5f;

    [SerializeField]
    private float hookLerpSpeed = 2.5f;

    [SerializeField]
    private float hookNormalRandomSpeed = 2.5f;

    [SerializeField]
    private float hookTensionRandomSpeed = 0.5f;

    /// <summary>
    /// A sign of +1 or -1 that picks which way along Projectile's right axis the hooked lure
    /// drifts.
    /// </summary>
    private float hookDirection = 1f;

    [HideInInspector]
    public bool launched;
    public bool tension;

    [HideInInspector]
    public bool hooked;

    [SerializeField]
    private GameObject hook;

    /// <summary>
    /// Each flight frame writes this, so hook drift starts from near the landing point.
    /// </summary>
    private Vector3 targetHookPosition = Vector3.zero;

    [SerializeField]
    private Transform fishingTip;

    [SerializeField]
    Vector3 offset;

    public LineRenderer line;
    public Transform Target;
    public Transform Projectile;

    Transform myTransform;

    [SerializeField]
    float returnTime = 1f;

    [SerializeField]
    float hookTimer = 0f;

    [SerializeField]
    LayerMask fishBankLayer;

    [SerializeField]
    SpriteRenderer fishSprite;

    [SerializeField]
    bool catchedFish = false;

    [SerializeField]
    Transform catchedFishEndPoint;

    [SerializeField]
    SpriteRenderer fishSpriteFast;

    [SerializeField]
    TextMeshPro fishNameFast;

    [SerializeField]
    AnimationCurve returnCurve;
    [SerializeField]
    AnimationCurve returnHeightCurve;
    [SerializeField]
    AnimationCurve catchFishCurve;
    [SerializeField]
    TextMeshPro catchedFishName;

    [HideInInspector]
    public bool revealingFish = false;
    Camera mainCam;

    [Header("VFX")]
    [SerializeField]
    public ParticleSystem ringsVFX;
    [SerializeField]
    public ParticleSystem splashVFX;
    [SerializeField]
    public ParticleSystem tensionVFX;

    [SerializeField]
    public Transform catchedFishMidPoint;

    [Header("SFX")]
    [SerializeField]
    AudioClip waterClip;

    /// <summary>
    /// Once set, it stops RevealCatchedFish from driving the shader value and blocks a second skip
    /// until a reset.
    /// </summary>
    bool skipReveal = false;
    private void Awake()
    {
        myTransform = transform;
        hook.gameObject.SetActive(false);
        fishSprite.gameObject.SetActive(false);
        catchedFishName.gameObject.SetActive(false);
        fishSpriteFast.gameObject.SetActive(false);
        mainCam = Camera.main;
    }

    private void Update()
    {
        if (launched)
        {
            // The line runs from the rod tip plus offset to the projectile.
            line.SetPosition(0, fishingTip.transform.position + offset);
            line.SetPosition(1, Projectile.position);
            HookMovement();
        }

        if(revealingFish && !skipReveal && catchedFish)
        {
            if(GlobalInputs.GetActionDown(GlobalInputs.GetAction("Gameplay", "Move")) || GlobalInputs.GetActionDown(GlobalInputs.GetAction("Gameplay", "Interact")))
            {
                // StopAllCoroutines halts every coroutine on this component, including
                // ReturnProjectile's final input wait, so the reset is done here instead.
                // ShowCatchedFishFast copies the sprite and name before its first yield, which
                // happens before ResetCatchedFish clears the name.
                StopAllCoroutines();
                skipReveal = true;
                StartCoroutine(ShowCatchedFishFast());
                // Releases the local player's MINIGAME blocking flag.
                CharactersSystem.Instance.LocalPlayer.UnsetBlockingFlag(CharacterBlockingFlags.MINIGAME);
                ResetCatchedFish();
            }
        }
    }
    public void Launch()
    {
        StartCoroutine(SimulateProjectile());
        ResetCatchedFish();
        launched = true;
        // Projectile is unparented so it moves in world space, apart from the rod.
        Projectile.transform.parent = null;
        // Cleared so a previous catch is not revealed on the next return.
        catchedFish = false;

        hook.gameObject.SetActive(true);
    }

    public Coroutine Return()
    {
        return StartCoroutine(ReturnProjectile());
    }

    public void CatchFish(FishData fish)
    {
        catchedFish = true;
        fishSprite.sprite = fish.Icon;
        catchedFishName.text = fish.FishName;
    }

    public void HookMovement()
    {
        if (hooked)
        {
            // Counts the time since the last direction flip.
            hookTimer += Time.deltaTime;
            float movementSpeed = 0;
            if (tension)
            {
                movementSpeed = hookTensionSpeed;
                tensionVFX.gameObject.SetActive(true);
                // After the interval passes, each frame has a 75% chance to flip direction.
                // Tension uses a shorter interval by default (0.5 s against 2.5 s).
                if (hookTimer > hookTensionRandomSpeed)
                {
                    if (Random.Range(0f, 1f) > 0.25f)
                    {
                        hookDirection = -hookDirection;
                        hookTimer = 0;
                    }
                }
            }
            else
            {
                movementSpeed = hookNormalSpeed;
                tensionVFX.gameObject.SetActive(false);
                if (hookTimer > hookNormalRandomSpeed)
                {
                    if (Random.Range(0f, 1f) > 0.25f)
                    {
                        hookDirection = -hookDirection;
                        hookTimer = 0;
                    }
                }
            }


            // The target slides sideways, and the lerp below eases the projectile toward it to
            // smooth the motion.
            targetHookPosition += Projectile.transform.right * hookDirection * movementSpeed * Time.deltaTime;


            Projectile.transform.position = Vector3.Lerp(Projectile.transform.position, targetHookPosition, Time.deltaTime * hookLerpSpeed);
        }
    }

    public void SetTargetPosition(float launchCharge)
    {
        // For example, a charge of 0.2 is raised to 0.4, which with launchDistance 0.5 places the
        // target 0.2 units behind.
        launchCharge = Mathf.Clamp(launchCharge, 0.4f, 1);
        // The target sits at height yOffset, opposite this transform's forward direction.
        Vector3 targetPos = new Vector3(myTransform.position.x, yOffset, myTransform.position.z) - myTransform.forward * (launchCharge * launchDistance);
        Debug.DrawLine(new Vector3(myTransform.position.x, yOffset, myTransform.position.z), targetPos, Color.yellow, 5f);
        Target.position = targetPos;
    }

    IEnumerator SimulateProjectile()
    {
        Projectile.position = myTransform.position;

        float distance = Vector3.Distance(Projectile.position, Target.position);

        // This solves the range formula R = v²·sin(2θ)/g for v². At 45° sin 90° = 1, so v² =
        // distance·g, for example 1 × 9.8 = 9.8.
        float squaredVelocity = distance / (Mathf.Sin(2 * firingAngle * Mathf.Deg2Rad) / gravity);

        float Vx = Mathf.Sqrt(squaredVelocity) * Mathf.Cos(firingAngle * Mathf.Deg2Rad);
        float Vy = Mathf.Sqrt(squaredVelocity) * Mathf.Sin(firingAngle * Mathf.Deg2Rad);

        // Continuing the example: v ≈ 3.13 and Vx ≈ 2.21, so the flight lasts about 0.45 s.
        float flightDuration = distance / Vx;

        // This aims local z at the target, so Translate's local z carries the projectile toward it
        // and local y lifts it.
        Projectile.rotation = Quaternion.LookRotation(Target.position - Projectile.position);

        float elapsedTime = 0;

        while (elapsedTime < flightDuration)
        {
            // The vertical speed Vy - g·t shrinks each frame and turns negative after the peak.
            Projectile.Translate(0, (Vy - (gravity * elapsedTime)) * Time.deltaTime, Vx * Time.deltaTime);
            elapsedTime += Time.deltaTime;
            targetHookPosition = Projectile.transform.position;
            yield return null;
        }

        splashVFX.gameObject.SetActive(true);
        ringsVFX.gameObject.SetActive(true);

        // Snaps the projectile exactly onto Target so per-frame steps leave no gap.
        Projectile.position = Target.position;
        CharactersSystem.Instance.LocalPlayer.Audio.PlaySFXClip(waterClip, 1f);
    }

    IEnumerator RevealCatchedFish()
    {
        yield return new WaitForSeconds(0.5f);

        fishSprite.transform.DOScale(catchedFishEndPoint.localScale, 1f).SetEase(catchFishCurve);
        fishSprite.transform.DOMove(catchedFishEndPoint.position, 1f).SetEase(Ease.Linear);

        float revealTime = 1;
        float t = 0;
        while(t < revealTime)
        {
            t += Time.deltaTime;
            if(!skipReveal)
                fishSprite.material.SetFloat("_RevealSprite", t/revealTime);
            yield return null;
        }

        catchedFishName.transform.localScale = Vector3.zero;
         catchedFishName.gameObject.SetActive(true);
        catchedFishName.transform.DOScale(Vector3.one, 1f).SetEase(catchFishCurve);
        revealingFish = false;
        skipReveal = false;

    }

    IEnumerator ReturnProjectile()
    {

        if (catchedFish)
        {
            fishSprite.gameObject.SetActive(true);
            // The sprite is shown with its reveal at 0 when the return starts.
            fishSprite.material.SetFloat("_RevealSprite", 0f);
        }

        // Target is moved to the landing point so the return lerp starts where the projectile is.
        Target.position = Projectile.position;

        ringsVFX.gameObject.SetActive(false);

        float t = 0;

        bool startedReveal = false;

        while (t < returnTime)
        {
            float normalizedTime = returnCurve.Evaluate(t / returnTime);

            // The reveal begins after 20% of returnTime, for example 0.2 s when returnTime is 1.
            // startedReveal makes it start once.
            if(catchedFish && t > returnTime * 0.2f && !startedReveal)
            {
                startedReveal = true;
                revealingFish = true;
                // Unparented so the sprite no longer follows the projectile.
                fishSprite.transform.parent = null;
                fishSprite.transform.DOMove(catchedFishMidPoint.position, 1f).SetEase(catchFishCurve).OnComplete(() =>
                {
                    // The reveal coroutine starts only after the move to the mid point completes.
                    StartCoroutine(RevealCatchedFish());
                });
                fishSprite.transform.DOScale(catchedFishMidPoint.localScale, 1f).SetEase(catchFishCurve);
            }

            // returnCurve reshapes the progress, and returnHeightCurve adds height for an arc.
            Vector3 projectileCurve = Vector3.Lerp(Target.position, myTransform.position, normalizedTime);
          
            Projectile.transform.position = new Vector3(projectileCurve.x, projectileCurve.y + returnHeightCurve.Evaluate(normalizedTime), projectileCurve.z);
          
            t += Time.deltaTime;
            yield return null;
        }
        launched = false;
        Projectile.transform.parent = myTransform;
        Projectile.transform.localPosition = Vector3.zero;

        hook.gameObject.SetActive(false);

        line.SetPosition(0, myTransform.position);
        line.SetPosition(1, myTransform.position);

        yield return new WaitForSeconds(0.5f);

        // Keeps the caught fish on screen until Move or Interact is pressed.
        yield return new WaitUntil(() => { return GlobalInputs.GetActionDown(GlobalInputs.GetAction("Gameplay", "Move")) || GlobalInputs.GetActionDown(GlobalInputs.GetAction("Gameplay", "Interact")); });

        ResetCatchedFish();
    }

    public IEnumerator ShowCatchedFishFast()
    {
        fishSpriteFast.gameObject.SetActive(true);
        fishSpriteFast.sprite = fishSprite.sprite;
        fishNameFast.text = catchedFishName.text;
        yield return new WaitForSeconds(1.5f);
        fishSpriteFast.gameObject.SetActive(false);
    }

    public void ResetCatchedFish()
    {
        // Kills pending tweens so they cannot move the sprite after it is reattached.
        fishSprite.transform.DOKill();
        fishSprite.transform.parent = Projectile;
        fishSprite.transform.localPosition = Vector3.zero;
        fishSprite.transform.localScale = Vector3.one * 0.75f;
        fishSprite.gameObject.SetActive(false);
        catchedFishName.transform.DOKill();
        catchedFishName.gameObject.SetActive(false);
        catchedFishName.text = "";

        launched = false;
        Projectile.transform.parent = myTransform;
        Projectile.transform.localPosition = Vector3.zero;

        hook.gameObject.SetActive(false);

        line.SetPosition(0, myTransform.position);
        line.SetPosition(1, myTransform.position);

        revealingFish = false;
        skipReveal = false;
    }

    public void LookAt(Vector3 target)
    {
        transform.LookAt(target, Vector3.up);
        Vector3 baseRotation = transform.rotation.eulerAngles;

        // Adds 180 degrees plus a random turn. The int overload of Random.Range excludes its
        // maximum, so the turn is -30 to 29 degrees.
        baseRotation.y = baseRotation.y + 180 + Random.Range(-30, 30);
        transform.rotation = Quaternion.Euler(baseRotation);
    }

    public bool CheckFishBank()
    {
         // Casts 10 units straight down from the projectile against fishBankLayer only.
         return Physics.Raycast(Projectile.transform.position, Vector3.down, 10, fishBankLayer);
    }
}
