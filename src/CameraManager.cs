/*
 * Drives a set of Cinemachine virtual cameras. It points them at the local player, switches the
 * live one by changing priorities, and adjusts noise and field of view on whichever camera the
 * brain currently has live. Every method that reads ActiveVCam needs the brain to already have a
 * live camera.
 */
using System.Collections;
using Cinemachine;
using DG.Tweening;
using UnityEngine;

public class CameraManager : MonoSingleton<CameraManager>
{
    public CinemachineVirtualCamera PlayerVCam { get => playerVCam; set => playerVCam = value; }
    public CinemachineVirtualCamera ChargeRodVCam { get => chargeRodVCam; set => chargeRodVCam = value; }
    public CinemachineVirtualCamera RodVCam { get => rodVCam; set => rodVCam = value; }
    public CinemachineVirtualCamera CauldronVCam { get => cauldronVCam; set => cauldronVCam = value; }

    [SerializeField] private CinemachineVirtualCamera playerVCam;
    [SerializeField] private CinemachineVirtualCamera chargeRodVCam;
    [SerializeField] private CinemachineVirtualCamera rodVCam;
    [SerializeField] private CinemachineVirtualCamera cauldronVCam;

    [SerializeField] private CinemachineBrain brain;

    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Only the player, charge-rod and rod cameras follow the local player; the cauldron camera
    /// keeps its own targets.
    /// </summary>
    public void CenterCameraPlayer()
    {
        playerVCam.Follow = Singleton<CharactersSystem>.Instance.LocalPlayer.transform;
        playerVCam.LookAt = Singleton<CharactersSystem>.Instance.LocalPlayer.transform;

        chargeRodVCam.Follow = Singleton<CharactersSystem>.Instance.LocalPlayer.transform;
        chargeRodVCam.LookAt = Singleton<CharactersSystem>.Instance.LocalPlayer.transform;

        rodVCam.Follow = Singleton<CharactersSystem>.Instance.LocalPlayer.transform;
        rodVCam.LookAt = Singleton<CharactersSystem>.Instance.LocalPlayer.transform;

        ChangeVCam(playerVCam);
    }

    /// <summary>
    /// Only the currently live camera drops to 0. Other cameras keep their priority, so a camera
    /// left above 10 would still win over vcam.
    /// </summary>
    public void ChangeVCam(CinemachineVirtualCamera vcam)
    {
        // The brain shows the highest-priority camera, so lowering the live one and raising vcam
        // to 10 hands control over.
        brain.ActiveVirtualCamera.Priority = 0;
        vcam.Priority = 10;
    }

    public void SetNoiseAmplitude(float amplitude)
    {
        // Needs a Perlin noise component on the live camera; the amplitude gain scales how
        // strongly it shakes.
        ActiveVCam().GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>().m_AmplitudeGain = amplitude;
    }

    public void CameraShake(float amplitude, float duration)
    {
        StartCoroutine(CameraShakeC(amplitude, duration));
    }

    /// <summary>
    /// Fades the noise linearly from amplitude to 0 across duration. For example, with amplitude 2
    /// and duration 1, the gain is 1 at 0.5 s.
    /// </summary>
    IEnumerator CameraShakeC(float amplitude, float duration)
    {
        float elapsed = 0f;

        SetNoiseAmplitude(amplitude);

        while (elapsed < duration)
        {

            elapsed += Time.deltaTime;

            float y = Mathf.Lerp(amplitude, 0, elapsed / duration);
            SetNoiseAmplitude(y);

            yield return null;
        }

        // Forces the gain to exactly 0, because the last frame's lerp may stop just short of it.
        SetNoiseAmplitude(0f);

        yield return null;
    }

    public void SetFOV(float FOV)
    {
        // Each call closes a fraction of the gap equal to deltaTime times 4, so it only reaches
        // FOV if it is called every frame. At 0.02 s per frame that is 8% of the remaining gap per
        // call.
        ActiveVCam().m_Lens.FieldOfView = Mathf.Lerp(ActiveVCam().m_Lens.FieldOfView, FOV, Time.deltaTime * 4);
    }

    public void SetFOVImmediate(float FOV)
    {
        // Tweens over 0.3 s. The getter and setter look up the live camera on every step, so a
        // camera switch mid-tween moves the tween to the new camera.
        DOTween.To(() => ActiveVCam().m_Lens.FieldOfView, x => ActiveVCam().m_Lens.FieldOfView = x, FOV, 0.3f);
    }

    public CinemachineVirtualCamera ActiveVCam()
    {
        return brain.ActiveVirtualCamera.VirtualCameraGameObject.GetComponent<CinemachineVirtualCamera>();
    }
}
