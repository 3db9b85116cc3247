/*
 * Runs the fishing minigame for one spot as a chain of coroutines. Interact starts FishC, which
 * stages the camera and player, lets the player charge a cast by holding Interact, waits a random
 * hook delay and opens a quick-time window. If Interact is pressed in time, FishC runs a reel loop
 * where holding moves the green bar so the fish stays inside it. Until the hook, CheckMovement
 * runs alongside and aborts everything on a Move press through EndFishingImmediate; otherwise
 * EndFishing resets the shared FishingUI, camera and player state. canInteract stays false from
 * the start of a session until a hook is caught or the session ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class InteractableFish : Interactable
{
    [SerializeField] float fishInput;
    [SerializeField] FishData[] fishes;
    [SerializeField] Vector2 characterDirection;
    [SerializeField] Transform target;
    Coroutine fishC;
    Coroutine checkMoveC;
    [SerializeField] AudioClip successClip;
    [SerializeField] AudioClip failClip;
    [SerializeField] AudioClip throwClip;

    public override bool CanInteract()
    {
        return canInteract;
    }

    public void StartFishing()
    {
        // Cleared again only at the end of EndFishing or EndFishingImmediate.
        Singleton<CharactersSystem>.Instance.LocalPlayer.actualFish = this;
        
        // Stored so CheckMovement can stop this coroutine.
        fishC = StartCoroutine(FishC());
    }

    // Update is called once per frame
    void Update()
    {
    }

    public override void Interact()
    {
        StartFishing();
    }

    IEnumerator FishC()
    {
        MonoSingleton<CameraManager>.Instance.ChangeVCam(MonoSingleton<CameraManager>.Instance.RodVCam);
        MonoSingleton<CameraManager>.Instance.SetFOV(60f);
        // Blocks re-entry while a session runs; it is restored when the hook is caught or the
        // session ends.
        canInteract = false;

        CharacterManager player = Singleton<CharactersSystem>.Instance.LocalPlayer;
        player.StartFishing(characterDirection, target.position);

        yield return new WaitForSeconds(1f);

        // Started after the one-second staging, so movement only cancels from here on. Its handle
        // is needed by the reel step and by EndFishing to stop it.
        checkMoveC = StartCoroutine(CheckMovement());

        MonoSingleton<FishingUI>.Instance.SetCanvasAlpha(1f);
        MonoSingleton<FishingUI>.Instance.SetThrowGroupAlpha(1f);

        // Waits for a fresh press, not a held button.
        yield return new WaitUntil(() => GlobalInputs.GetActionDown(GlobalInputs.GetAction("Fishing", "Interact")));

        player.SetAnimation("fishing_charge");
        float chargeElapsed = 0;
        // Charging caps just short of the throw sound's length; a 2 s clip gives 1.96 s.
        float chargeDuration = throwClip.length * 0.98f;

        MonoSingleton<CameraManager>.Instance.ChangeVCam(MonoSingleton<CameraManager>.Instance.ChargeRodVCam);
        AudioSource source = player.Audio.PlaySFXClip(throwClip, 1);

        // Runs while Interact is held and time remains; releasing early ends the charge with a
        // partial fraction.
        while (GlobalInputs.GetAction("Fishing", "Interact").ReadValue<float>() != 0 && chargeElapsed < chargeDuration)
        {
            chargeElapsed += Time.deltaTime;
            MonoSingleton<FishingUI>.Instance.SetFillThrow(chargeElapsed / chargeDuration);
            MonoSingleton<FishingUI>.Instance.SetScale(Mathf.Lerp(0.005f, 0.008f, chargeElapsed / chargeDuration));
            yield return null;
        }

        source.Stop();
        yield return null;
        
        MonoSingleton<CameraManager>.Instance.ChangeVCam(MonoSingleton<CameraManager>.Instance.RodVCam);

        // Cast strength is the charge fraction; for example, releasing after 0.98 of 1.96 s gives
        // 0.5.
        player.fishingLine.SetTargetPosition(chargeElapsed / chargeDuration);
        player.SetAnimation("fishing_throw");

        MonoSingleton<FishingUI>.Instance.GetComponent<RectTransform>().DOScale(0.005f, 0.5f);

        // Integer Random.Range excludes the upper bound, so every entry can be picked; fishes must
        // be non-empty or the indexing throws.
        FishData fishData = fishes[UnityEngine.Random.Range(0, fishes.Length)];
        MonoSingleton<FishingUI>.Instance.SetGreenScale(fishData.Size);

        yield return new WaitForSeconds(1.5f);

        MonoSingleton<FishingUI>.Instance.SetThrowGroupAlpha(0f);

        float min = fishData.MinHookTime;
        float max = fishData.MaxHookTime;

        // A fish bank halves both bounds, so a 4 to 8 second wait becomes 2 to 4.
        if (player.fishingLine.CheckFishBank())
        {
            min /= 2;
            max /= 2;
        }

        yield return new WaitForSeconds(UnityEngine.Random.Range(min, max));

        MonoSingleton<FishingUI>.Instance.RestoreFillThrow();
        // From here the line counts as hooked and under tension until the reel loop slackens it.
        player.fishingLine.hooked = true;
        player.fishingLine.tension = true;

        Debug.Log("HA PICADO UN " + fishData.FishName);
        MonoSingleton<FishingUI>.Instance.ShowFish(true);

        float elapsed = 0;
        float duration = fishData.HookQuickTime;

        MonoSingleton<FishingUI>.Instance.SetQuickTimeGroupAlpha(1f);

        MonoSingleton<MusicSource>.Instance.ChangeSong();

        // This is the quick-time window: the player has HookQuickTime seconds to press Interact
        // while the circle empties from full.
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;

            // When time runs out without a press, the frame that passes duration counts as a loss;
            // the loop then ends and EndFishing follows.
            if (elapsed > duration)
            {
                LoseFishing();
            }

            MonoSingleton<FishingUI>.Instance.SetCircleFill(1 - elapsed / duration);

            if (GlobalInputs.GetActionDown(GlobalInputs.GetAction("Fishing", "Interact")))
            {
                player.Audio.ChangeSnapshot(player.Audio.CatchSnapshot, 0.33f);
                // After a successful hook, moving no longer cancels the session.
                StopCoroutine(checkMoveC);

                canInteract = true;
                MonoSingleton<FishingUI>.Instance.SetQuickTimeGroupAlpha(0f);
                yield return null;
                MonoSingleton<FishingUI>.Instance.SetReelGroupAlpha(1f);
                // Makes the outer window loop exit once reeling finishes, so EndFishing runs next.
                elapsed = duration;
                Debug.Log("RECOGE EL SEDAL");
                float successDuration = fishData.SuccesTime;
                // Progress starts at 1 second, not 0, so with SuccesTime 5 the reel bar opens at
                // 0.2 and losing takes one second with the fish outside the green.
                float successElapsed = 1;

                Sequence s = DOTween.Sequence();

                player.SetAnimation("fishing_reel");

                yield return new WaitForSeconds(0.5f);

                // Continues until progress passes SuccesTime (catch) or drops below zero (escape).
                while (successElapsed < successDuration && successElapsed >= 0f)
                {
                    MonoSingleton<CameraManager>.Instance.SetFOV(Mathf.Lerp(60f, 50f, successElapsed / successDuration));

                    if (GlobalInputs.GetAction("Fishing", "Interact").ReadValue<float>() != 0)
                    {
                        // Holding moves the green bar right at 2.5 units per second while it is
                        // left of the reel fill's x or still inside the top bar; releasing mirrors
                        // this to the left.
                        if (MonoSingleton<FishingUI>.Instance.GreenImage.transform.position.x < MonoSingleton<FishingUI>.Instance.FillReel.transform.position.x
                            || MonoSingleton<FishingUI>.Instance.GreenInsideBar())
                        {
                            MonoSingleton<FishingUI>.Instance.GreenImage.transform.Translate(Vector3.right * Time.deltaTime * 2.5f);
                        }

                        MonoSingleton<CameraManager>.Instance.SetNoiseAmplitude(1f);
                    }
                    else
                    {
                        if (MonoSingleton<FishingUI>.Instance.GreenImage.transform.position.x > MonoSingleton<FishingUI>.Instance.FillReel.transform.position.x
                            || MonoSingleton<FishingUI>.Instance.GreenInsideBar())
                        {
                            MonoSingleton<FishingUI>.Instance.GreenImage.transform.Translate(-Vector3.right * Time.deltaTime * 2.5f);
                        }

                        MonoSingleton<CameraManager>.Instance.SetNoiseAmplitude(0f);
                    }

                    // A new random dart starts only when the previous one has finished and the
                    // fish is inside the bar. It moves by an offset within plus or minus Strength
                    // over 1/Speed seconds; for example, Speed 2 gives 0.5 s.
                    if (!s.IsPlaying() && MonoSingleton<FishingUI>.Instance.FishInsideBar())
                    {
                        s = DOTween.Sequence();

                        s.Append(MonoSingleton<FishingUI>.Instance.FishImage.transform.DOMoveX(MonoSingleton<FishingUI>.Instance.FishImage.transform.position.x
                            + UnityEngine.Random.Range(-fishData.Strength, fishData.Strength), 1f / fishData.Speed)
                            .SetEase(Ease.OutCirc));
                    }

                    Debug.Log("Fish inside bar " + MonoSingleton<FishingUI>.Instance.FishInsideBar());
                    // A fish outside the bar loses its dart and drifts back toward the reel fill's
                    // x at 1 unit per second.
                    if (!MonoSingleton<FishingUI>.Instance.FishInsideBar())
                    {
                        s.Kill(); 
                        if (MonoSingleton<FishingUI>.Instance.FishImage.transform.position.x < MonoSingleton<FishingUI>.Instance.FillReel.transform.position.x)
                        {
                            MonoSingleton<FishingUI>.Instance.FishImage.transform.Translate(Vector3.right * Time.deltaTime);
                        }
                        else
                        {
                            MonoSingleton<FishingUI>.Instance.FishImage.transform.Translate(-Vector3.right * Time.deltaTime);
                        }
                    }

                    // With the fish inside the green, progress rises and the line slackens;
                    // outside it, progress falls, tension returns and the canvas eases back to its
                    // base scale.
                    if (MonoSingleton<FishingUI>.Instance.FishInsideGreen())
                    {
                        successElapsed += Time.deltaTime;
                        player.fishingLine.tension = false;
                        MonoSingleton<FishingUI>.Instance.SetScale(Mathf.Lerp(0.005f, 0.008f, successElapsed / successDuration));
                    }
                    else
                    {
                        successElapsed -= Time.deltaTime;
                        player.fishingLine.tension = true;
                        MonoSingleton<FishingUI>.Instance.SetScaleOverTime(0.005f);
                    }

                    MonoSingleton<FishingUI>.Instance.SetFillReel(successElapsed / successDuration);

                    // Either outcome breaks the loop on its next check, so SuccessFishing or
                    // LoseFishing runs once.
                    if (successElapsed > successDuration)
                    {
                        SuccessFishing(fishData);
                    }
                    else if(successElapsed < 0f)
                    {
                        LoseFishing();
                    }
                    yield return null;
                }

                // Runs after either outcome to clear the reel presentation before the outer loop
                // exits.
                MonoSingleton<CameraManager>.Instance.SetNoiseAmplitude(0f);
                MonoSingleton<FishingUI>.Instance.SetReelGroupAlpha(0f);
                s.Kill();
            }
            yield return null;
        }

        // Reached after a catch, an escape or a missed quick-time window.
        StartCoroutine(EndFishing());
    }

    private void SuccessFishing(FishData fishData)
    {
        Debug.Log("HAS PESCADO UN " + fishData.FishName);
        Singleton<CharactersSystem>.Instance.LocalPlayer.fishingLine.CatchFish(fishData);
        Singleton<CharactersSystem>.Instance.LocalPlayer.AddFishRPC(fishData, 1);
        Singleton<CharactersSystem>.Instance.LocalPlayer.Audio.PlaySFXClip(successClip, 1);
    }

    private void LoseFishing()
    {
        Debug.Log("HA ESCAPADO");
        // Turns off the tension effect; the session itself ends through EndFishing after the loops
        // exit.
        Singleton<CharactersSystem>.Instance.LocalPlayer.fishingLine.tensionVFX.gameObject.SetActive(false);
        Singleton<CharactersSystem>.Instance.LocalPlayer.Audio.PlaySFXClip(failClip, 1);
    }

    public void FinishFishing()
    {
        StartCoroutine(EndFishing());
    }

    IEnumerator EndFishing()
    {
        Debug.Log("PESCA TERMINADA");
        // Stops the movement watcher so a Move press cannot start EndFishingImmediate during this
        // teardown.
        StopCoroutine(checkMoveC);
        CharacterManager player = Singleton<CharactersSystem>.Instance.LocalPlayer;

        player.Audio.ChangeSnapshot(player.Audio.WalkSnapshot, 0.33f);
        MonoSingleton<FishingUI>.Instance.RestoreFillThrow();
        MonoSingleton<FishingUI>.Instance.RestoreFillReel();
        MonoSingleton<FishingUI>.Instance.SetGreenScale(1);
        MonoSingleton<FishingUI>.Instance.RestoreGreenFishPos();
        // ShowFish activates the particles, so SetCanvasAlpha(0) must follow to turn them off.
        MonoSingleton<FishingUI>.Instance.ShowFish(false);
        MonoSingleton<FishingUI>.Instance.SetCanvasAlpha(0f);
        MonoSingleton<FishingUI>.Instance.SetThrowGroupAlpha(0f);
        MonoSingleton<FishingUI>.Instance.SetQuickTimeGroupAlpha(0f);
        MonoSingleton<FishingUI>.Instance.SetReelGroupAlpha(0f);
        MonoSingleton<FishingUI>.Instance.SetScale(0.005f);
        player.SetAnimation("idle");
        fishC = null;

        // FOV and noise are set before the camera switch and again one frame after it.
        MonoSingleton<CameraManager>.Instance.SetFOVImmediate(60f);
        MonoSingleton<CameraManager>.Instance.SetNoiseAmplitude(0f);
        MonoSingleton<CameraManager>.Instance.ChangeVCam(MonoSingleton<CameraManager>.Instance.PlayerVCam);
        yield return null;
        MonoSingleton<CameraManager>.Instance.SetFOVImmediate(60f);
        MonoSingleton<CameraManager>.Instance.SetNoiseAmplitude(0f);
        canInteract = true;
        // Waits for the line to come back before it clears hooked, the minigame blocking flag and
        // actualFish.
        yield return player.ReturnFishingLine();
        player.fishingLine.hooked = false;
        player.UnsetBlockingFlag(CharacterBlockingFlags.MINIGAME);
        player.actualFish = null;
    }

    /// <summary>
    /// Same teardown as EndFishing, but it leaves checkMoveC running, because CheckMovement starts
    /// this and still has its own last step to do.
    /// </summary>
    IEnumerator EndFishingImmediate()
    {
        Debug.Log("PESCA TERMINADA");
        CharacterManager player = Singleton<CharactersSystem>.Instance.LocalPlayer;

        player.Audio.ChangeSnapshot(player.Audio.WalkSnapshot, 0.33f);
        MonoSingleton<FishingUI>.Instance.RestoreFillThrow();
        MonoSingleton<FishingUI>.Instance.RestoreFillReel();
        MonoSingleton<FishingUI>.Instance.SetGreenScale(1);
        MonoSingleton<FishingUI>.Instance.RestoreGreenFishPos();
        MonoSingleton<FishingUI>.Instance.ShowFish(false);
        MonoSingleton<FishingUI>.Instance.SetCanvasAlpha(0f);
        MonoSingleton<FishingUI>.Instance.SetThrowGroupAlpha(0f);
        MonoSingleton<FishingUI>.Instance.SetQuickTimeGroupAlpha(0f);
        MonoSingleton<FishingUI>.Instance.SetReelGroupAlpha(0f);
        MonoSingleton<FishingUI>.Instance.SetScale(0.005f);
        player.SetAnimation("idle");
        fishC = null;

        MonoSingleton<CameraManager>.Instance.SetFOVImmediate(60f);
        MonoSingleton<CameraManager>.Instance.SetNoiseAmplitude(0f);
        MonoSingleton<CameraManager>.Instance.ChangeVCam(MonoSingleton<CameraManager>.Instance.PlayerVCam);
        yield return null;
        MonoSingleton<CameraManager>.Instance.SetFOVImmediate(60f);
        MonoSingleton<CameraManager>.Instance.SetNoiseAmplitude(0f);
        canInteract = true;
        yield return player.ReturnFishingLine();
        player.fishingLine.hooked = false;
        player.actualFish = null;
        player.UnsetBlockingFlag(CharacterBlockingFlags.MINIGAME);
        yield return null; 
    }

    IEnumerator CheckMovement()
    {
        // Any Move press after the staging delay aborts the session, even mid-charge or during the
        // hook wait.
        yield return new WaitUntil(() => GlobalInputs.GetActionDown(GlobalInputs.GetAction("Gameplay", "Move")));

        // FishC is stopped first so its loops cannot keep driving the UI while the immediate
        // teardown runs.
        StopCoroutine(fishC);
        StartCoroutine(EndFishingImmediate());
        yield return null;
        // Clears the blocking flag one frame after teardown starts, ahead of the line's return in
        // EndFishingImmediate.
        Singleton<CharactersSystem>.Instance.LocalPlayer.UnsetBlockingFlag(CharacterBlockingFlags.MINIGAME);
    }
}
