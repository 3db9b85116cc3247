/*
 * Interacting adds one of the configured fish to the local player.
 */
using UnityEngine;

public class InteractableTrial : Interactable
{
    public FishData fish;
    public override void Interact()
    {
        Singleton<CharactersSystem>.Instance.LocalPlayer.AddFishRPC(fish, 1);
        Debug.Log("Interaction Done");
    }
}
