/*
 * Runs a shared day/night cycle and match countdown over Photon. Only the owning client advances
 * currentTime and realTimer. From these it derives cycle and streams cycle and realTimer to other
 * clients in OnPhotonSerializeView. Every client then applies cycle to the global shader value,
 * the sun tweens and the progress slider. StartTimer sends an RPC to all clients that unpauses the
 * cycle and starts the countdown. When the owner's countdown reaches zero, it sends
 * EndTransitionRPC once, which fades the screen out, opens the score screen and fades back in.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Photon.Pun;

public class DayCycleManager : MonoBehaviourPun, IPunObservable
{
    [Range(0,1)]
    public float cycle;
    public Transform dayRotation;
    public Transform nightRotation;
    public Light sun;
    float currentTime;

    public float dayDuration = 25f;
    public float nightWaitTime = 5f;
    public float realTimer;

    public bool waiting = true;
    public Color dayColor;
    public Color nightColor;

    public bool startedTimer = false;

    public Slider dayProgressUI;
    public CanvasGroup allCanvas;
    public CanvasGroup timerCanvas;

    Animator timerAnimator;
    public bool gameEnded = false;

    private void OnEnable()
    {
        waiting = true;
        cycle = 0;
        currentTime = 0;
        // The countdown starts at the full match length, for example 25 + 5 = 30 seconds with the
        // defaults.
        realTimer = dayDuration + nightWaitTime;

        timerCanvas.alpha = 0;
        timerAnimator = timerCanvas.GetComponent<Animator>();
    }

    void UpdateDayCycle()
    {
        Shader.SetGlobalFloat("_DayCycle", cycle);
        // Each tween lasts a quarter of dayDuration (6.25 s with 25). The exact colour match lets
        // a tween start only while the sun still holds the opposite end colour, so a tween already
        // in progress is not restarted every frame.
        if(cycle > 0.75f && sun.color == dayColor)
        {
            sun.DOColor(nightColor, dayDuration * 0.25f);
            sun.transform.DORotate(nightRotation.rotation.eulerAngles, dayDuration * 0.25f);

        }

        if(cycle < 0.75f && sun.color == nightColor)
        {
            sun.DOColor(dayColor, dayDuration * 0.25f);
            sun.transform.DORotate(dayRotation.rotation.eulerAngles, dayDuration * 0.25f);
        }

        dayProgressUI.value = cycle;
    }

    public void StartTimer()
    {
        // RpcTarget.All also runs the method on the calling client.
        photonView.RPC("StartTimerInternal", RpcTarget.All);
    }

    [PunRPC]
    private void StartTimerInternal()
    {
        waiting = false;
        startedTimer = true;
        timerCanvas.DOFade(1f, 1f);
    }

    void Wait(float waitTime)
    {
        if (!photonView.IsMine)
            return;

        waiting = true;
        // Invoke calls RestartCount by name after waitTime seconds, which clears waiting again.
        Invoke("RestartCount", waitTime);
    }

    void RestartCount()
    {
        waiting = false;
    }

    void EndGame()
    {
        ScoreDisplayManager.Instance.ExecuteScoreScreen(CauldronManager.Instance.AddedIngredients.ToArray(), ScoreManager.Instance.GetBonusFishes());
    }

    [PunRPC]
    private void EndTransitionRPC()
    {
        StartCoroutine(EndTransition());
    }

    IEnumerator EndTransition()
    {
        // Each loop lasts 2.5 s. _EndTransition goes from 0 to 1 in the first loop and from 1 back
        // to 0 in the second, with the score screen opened after a 0.5 s hold in between.
        float length = 2.5f;
        float t = 0;
        while(t < length)
        {
            t += Time.deltaTime;
            Shader.SetGlobalFloat("_EndTransition", t/length);
            // Mathf.Lerp clamps its factor, so the canvas is fully hidden after one second while
            // the shader ramp runs on to 2.5 s.
            allCanvas.alpha = Mathf.Lerp(1, 0, t / 1);
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);
        EndGame();
        t = 0;
        while (t < length)
        {
            t += Time.deltaTime;
            Shader.SetGlobalFloat("_EndTransition", (1-Mathf.Clamp01(t/length)));
            yield return null;
        }
    }

    void Update()
    {
        
        // Other clients do not advance time here; they get cycle and realTimer through
        // OnPhotonSerializeView.
        if (photonView.IsMine)
        {
            if (!waiting)
                currentTime += Time.deltaTime;

            if (startedTimer)
                realTimer -= Time.deltaTime;

            // For example, currentTime 12.5 with dayDuration 25 gives cycle 0.5, and any time past
            // 25 stays at 1.
            cycle = Mathf.Clamp01(currentTime / dayDuration);

            if (currentTime >= dayDuration)
                Wait(nightWaitTime);

            // gameEnded makes sure the end RPC is sent only once.
            if(realTimer <=0 && !gameEnded)
            {
                gameEnded = true;
                photonView.RPC("EndTransitionRPC", RpcTarget.All);
            }
        }

        // This runs on every client, so the visuals follow the cycle value received from the
        // owner.
        UpdateDayCycle();
        RefreshTimerCanvasAnimator();
    }

    private void RefreshTimerCanvasAnimator()
    {
        if (timerAnimator == null)
            return;

        // With the defaults the threshold is 30 × 0.35 = 10.5 seconds remaining.
        if (realTimer < (dayDuration + nightWaitTime) * 0.35f)
        {
            timerAnimator.SetTrigger("Jump");
        }
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // The write order (cycle, then realTimer) must match the read order in the branch below.
        if (photonView.IsMine && stream.IsWriting)
        {
            stream.SendNext(cycle);
            stream.SendNext(realTimer);
        }
        else if(!photonView.IsMine && !stream.IsWriting)
        {
            cycle = (float)stream.ReceiveNext();
            realTimer = (float)stream.ReceiveNext();
        }
    }
}
