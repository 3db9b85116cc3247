/*
 * Starts the villager's dialogue by itself, without a button press, whenever a dialogue is
 * assigned and the local player is close. The interaction turns the player toward the villager,
 * runs the dialogue through DialogueManager with this villager's roles, and blocks restarts until
 * the dialogue ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InteractableVillager : Interactable
{
    [SerializeField]
    private FishDialogue dialogue;
    [SerializeField]
    private List<DialogueRole> dialogueRoles;
    [SerializeField]
    private FishData wantedFish;

    public FishDialogue Dialogue { get => dialogue; set => dialogue = value; }
    public FishData WantedFish { get => wantedFish; set => wantedFish = value; }

    private void Update()
    {
        if (CanInteract() && ValidDistance())
        {
            Interact();
        }
    }

    bool ValidDistance()
    {
        // The squared distance is compared directly with maxDialogueDistance, so a value of 9
        // admits a player within 3 units.
        return (transform.position - Singleton<CharactersSystem>.Instance.LocalPlayer.transform.position).sqrMagnitude < MonoSingleton<DialogueManager>.Instance.maxDialogueDistance;
    }

    public override bool CanInteract()
    {
        // This also requires a local player to exist.
        return base.CanInteract() && dialogue != null && Singleton<CharactersSystem>.Instance.LocalPlayer;
    }

    public override void Interact()
    {
        StartCoroutine(VillagerInteraction());
    }

    IEnumerator VillagerInteraction()
    {
        // Clearing canInteract stops Update from starting the dialogue again while it runs.
        canInteract = false;
        MonoSingleton<DialogueManager>.Instance.dialogueOrigin = transform.position;
        Vector3 dir = transform.position - Singleton<CharactersSystem>.Instance.LocalPlayer.transform.position;
        // The player faces along the larger horizontal axis: a dir of (3, 0, -1) gives (1, 0), and
        // ties go to the z axis.
        if (Mathf.Abs(dir.x) > Mathf.Abs(dir.z))
        {
            Singleton<CharactersSystem>.Instance.LocalPlayer.SetDirection(new Vector2(Mathf.Sign(dir.x), 0));
        }
        else
        {
            Singleton<CharactersSystem>.Instance.LocalPlayer.SetDirection(new Vector2(0, Mathf.Sign(dir.z)));
        }
        yield return MonoSingleton<DialogueManager>.Instance.StartDialogue(dialogue, dialogueRoles.ToArray());
        canInteract = true;
    }
}
