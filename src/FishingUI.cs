/*
 * Drives the fishing minigame's on-screen widgets as a singleton that follows the local player's
 * fishingUI child each frame. Awake hides the canvas, the throw, quick-time and reel groups and
 * the particles. Start stores the green bar's start position so RestoreGreenFishPos can later put
 * both bar and fish back there. The fishing coroutine then fills bars, switches group alphas,
 * scales the canvas and asks the overlap checks, which compare the world x of the child transforms
 * named l and r.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

public class FishingUI : MonoSingleton<FishingUI>
{
    [SerializeField] UnityEngine.UI.Image fillThrow;
    [SerializeField] UnityEngine.UI.Image fillReel;
    [SerializeField] UnityEngine.UI.Image top;
    [SerializeField] UnityEngine.UI.Image circle;
    [SerializeField] UnityEngine.UI.Image greenImage;
    [SerializeField] UnityEngine.UI.Image fishImage;
    CanvasGroup canvasGroup;
    [SerializeField] CanvasGroup throwGroup;
    [SerializeField] CanvasGroup quickTimeGroup;
    [SerializeField] CanvasGroup reelGroup;
    [SerializeField] ParticleSystem waterParticles;
    [SerializeField] int fillDirection = 1;
    int greenDirection = 1;

    Vector3 greenOrigin;

    public Image FishImage => fishImage;

    public Image GreenImage => greenImage;

    public Image FillThrow => fillThrow;

    public Image FillReel
    {
        get => fillReel;
        set => fillReel = value;
    }

    protected override void Awake()
    {
        base.Awake();
        canvasGroup = GetComponent<CanvasGroup>();
        canvasGroup.alpha = 0;
        throwGroup.alpha = 0;
        quickTimeGroup.alpha = 0;
        reelGroup.alpha = 0;
        waterParticles.gameObject.SetActive(false);
    }

    private void Start()
    {
        greenImage.enabled = false;
        fishImage.enabled = false;
        waterParticles.gameObject.SetActive(false);
        greenOrigin = greenImage.transform.localPosition;
        RestoreFillThrow();
        RestoreFillReel();
    }

    private void Update()
    {
        if (Singleton<CharactersSystem>.Instance.LocalPlayer)
        {
            // Transform.Find runs every frame and returns null if the player has no fishingUI
            // child, which would throw here.
            transform.position = Singleton<CharactersSystem>.Instance.LocalPlayer.transform.Find("fishingUI").position;
        }
    }

    public void IncreaseFillThrow()
    {
        // The rate is 0.3 per second at fillDirection 1, so filling from 0 to 1 takes about 3.3
        // seconds.
        fillThrow.fillAmount += Time.deltaTime * fillDirection * 0.3f;
    }

    public void RestoreFillThrow()
    {
        fillThrow.fillAmount = 0;
    }

    public void SetFillThrow(float amount)
    {
        fillThrow.fillAmount = amount;
    }

    public void IncreaseFillReel()
    {
        // Unlike the throw bar, this fills at a full 1 per second.
        fillReel.fillAmount += Time.deltaTime * fillDirection;
    }

    public void RestoreFillReel()
    {
        fillReel.fillAmount = 0;
    }

    public void SetFillReel(float amount)
    {
        fillReel.fillAmount = amount;
    }

    public void ShowFish(bool yes)
    {
        greenImage.enabled = yes;
        fishImage.enabled = yes;
        // The particles are activated whatever yes is; SetCanvasAlpha below 1 is what turns them
        // off again.
        waterParticles.gameObject.SetActive(true);
    }

    public bool FishInsideGreen()
    {
        // True only when the fish lies strictly between the green bar's l and r markers; touching
        // an edge counts as outside.
        return fishImage.transform.Find("l").position.x > greenImage.transform.Find("l").position.x 
            && fishImage.transform.Find("r").position.x < greenImage.transform.Find("r").position.x;
    }

    public bool FishInsideBar()
    {
        return fishImage.transform.Find("l").position.x > top.transform.Find("l").position.x
            && fishImage.transform.Find("r").position.x < top.transform.Find("r").position.x;
    }

    public bool GreenInsideBar()
    {
        return greenImage.transform.Find("l").position.x > top.transform.Find("l").position.x
            && greenImage.transform.Find("r").position.x < top.transform.Find("r").position.x;
    }

    public void RestoreGreenFishPos()
    {
        greenImage.transform.localPosition = new Vector3(greenOrigin.x, greenOrigin.y, greenImage.transform.localPosition.z);
        fishImage.transform.localPosition = new Vector3(greenOrigin.x, greenOrigin.y, fishImage.transform.localPosition.z);
    }

    public void SetCanvasAlpha(float alpha)
    {
        this.canvasGroup.alpha = alpha;
        // Any alpha under 1, even 0.99, hides the particles.
        if(alpha < 1)
            waterParticles.gameObject.SetActive(false);
    }

    public void SetGreenScale(float scale)
    {
        // Scales width only; SetGreenScale(1) restores the default width.
        greenImage.rectTransform.localScale = new Vector3(scale, 1, 1);
    }

    public void SetCircleFill(float amount)
    {
        circle.fillAmount = amount;
    }

    public void SetThrowGroupAlpha(float alpha)
    {
        throwGroup.alpha = alpha;
    }

    public void SetQuickTimeGroupAlpha(float alpha)
    {
        quickTimeGroup.alpha = alpha;
    }

    public void SetReelGroupAlpha(float alpha)
    {
        reelGroup.alpha = alpha;
    }

    public void SetScale(float scale)
    {
        GetComponent<RectTransform>().localScale = Vector3.one * scale;
    }

    public void SetScaleOverTime(float scale)
    {
        // Moves a deltaTime fraction of the remaining gap per frame, about 1/60 at 60 fps, so it
        // eases toward the target and does not reach it in one call.
        GetComponent<RectTransform>().localScale = Vector3.Lerp(GetComponent<RectTransform>().localScale, Vector3.one * scale, Time.deltaTime);
    }
}
