/*
 * Scales the interaction prompt in and out over half a second. Once the local player exists, its
 * position follows the player's child named "Iteraction icon pos".
 */
using UnityEngine;
using DG.Tweening;
public class InteractionIcon : MonoSingleton<InteractionIcon>
{
    public bool visible = false;

    public WorldToCanvasPosSetter positionSetter;

    public void Show()
    {
        visible = true;
        transform.DOKill();
        transform.DOScale(new Vector3(1, 1, 1), 0.5f);
    }

    public void Hide()
    {
        visible = false;
        transform.DOKill();
        transform.DOScale(new Vector3(0, 0, 0), 0.5f);
    }

    void Start()
    {
        Hide();
    }

    void Update()
    {
        // The lookup repeats each frame until the local player exists and the child is found.
        if(positionSetter.worldPositionTransform == null && Singleton<CharactersSystem>.Instance.LocalPlayer != null)
        {
            positionSetter.worldPositionTransform = Singleton<CharactersSystem>.Instance.LocalPlayer.transform.Find("Iteraction icon pos");
        }
    }
}
