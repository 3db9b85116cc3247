/*
 * For the locally owned player, chooses one Interactable among the colliders inside its trigger
 * and drives it with the "Interact" action. Each physics step, FixedUpdate clears the choice and
 * OnTriggerStay rebuilds it, picking the highest priority and breaking ties by shorter distance.
 * Update then keeps the interaction icon over that target. For a plain target it calls Interact on
 * a press. For a hold target it tracks a hold on that one target until its percentage reaches 1.
 */
using UnityEngine;

public class CharacterInteraction : MonoBehaviour
{
    Interactable currentInteraction;
    [SerializeField]
    protected CharacterManager player;
    int currentPriority;
    float currentInteractionDistance;
    bool holding = false;
    Interactable holdingInteractable;

    public bool HasActiveInteraction()
    {
        return currentInteraction != null;
    }

    private void Update()
    {
        // Copies of the player owned by other clients do nothing here.
        if (!player.photonView.IsMine) return;
        if(currentInteraction != null)
        {
            if (!MonoSingleton<InteractionIcon>.Instance.visible)
            {
                MonoSingleton<InteractionIcon>.Instance.Show();
            }
            MonoSingleton<InteractionIcon>.Instance.positionSetter.SetPosition(currentInteraction.transform.position);
            currentInteraction.selectedToInteract = true;
            // If the selected target changed during a hold, the old hold is canceled before the
            // new target is handled.
            if(holding && currentInteraction != holdingInteractable)
            {
                ResetHoldInteraction();
            }
            if (!currentInteraction.holdInteraction)
            {
                if (GlobalInputs.GetAction("Interact").triggered)
                {
                    currentInteraction.Interact();
                }
            }
            else
            {
                var p = Singleton<CharactersSystem>.Instance.LocalPlayer;
                // Interaction is allowed when input is unblocked, or when it is blocked only by
                // the INTERACTING flag, so an interaction already running can still be held.
                var canInteract = !p.IsInputBlocked ||p.blockingFlag == CharacterBlockingFlags.INTERACTING;
                if(GlobalInputs.GetAction("Interact").ReadValue<float>() == 1 && canInteract && currentInteraction.CanInteract())
                {
                    if (holding)
                    {
                        // HoldInteract advanced the percentage on earlier frames; once it reaches
                        // 1 the hold completes and is reset.
                        if (currentInteraction.InteractionHoldPercentage >= 1)
                        {
                            currentInteraction.OnHoldCompleted();
                            ResetHoldInteraction();
                        }
                        else
                        {
                            currentInteraction.HoldInteract();
                        }
                    }
                    else
                    {
                        // A hold starts only on the frame of the press, so a button that was
                        // already held when the target was selected does not begin a hold.
                        if (GlobalInputs.GetAction("Interact").triggered)
                        {
                            holding = true;
                            holdingInteractable = currentInteraction;
                            currentInteraction.OnHoldStart();
                        }
                    }
                }
                else
                {
                    // Releasing the button, or the target or player becoming ineligible, cancels
                    // the hold.
                    if (holding)
                    {
                        ResetHoldInteraction();
                    }
                }
            }
        }
        else
        {
            // With no target, a running hold is canceled and the method returns before hiding the
            // icon, so the icon hides on a later frame.
            if (holding)
            {
                ResetHoldInteraction();
                return;
            }
            if (MonoSingleton<InteractionIcon>.Instance.visible)
            {
                MonoSingleton<InteractionIcon>.Instance.Hide();
            }
        }
    }

    /// <summary>
    /// holdingInteractable is set together with holding, so it is non-null whenever this is
    /// reached.
    /// </summary>
    void ResetHoldInteraction()
    {
        holding = false;
        holdingInteractable.OnHoldCanceled();
        holdingInteractable = null;
    }

    /// <summary>
    /// FixedUpdate runs before the trigger callbacks, so the selection is rebuilt every step and a
    /// target that leaves the trigger drops out at the next step.
    /// </summary>
    private void FixedUpdate()
    {
        if (!player.photonView.IsMine) return;
        if (currentInteraction != null)
        {
            currentInteraction.selectedToInteract = false;
        }
        currentInteraction = null;
        currentPriority = 0;
    }


    void OnTriggerStay(Collider other)
    {
        if (!player.photonView.IsMine) return;
        Interactable interactable = other.GetComponentInParent<Interactable>();
        var canInteract = !player.IsInputBlocked || player.blockingFlag == CharacterBlockingFlags.INTERACTING;
        if (interactable != null && canInteract && interactable.CanInteract())
        {
            float distanceWithPlayer = Vector3.Distance(interactable.transform.position, this.transform.position);
            if (currentInteraction == null)
            {
                currentInteraction = interactable;
                currentInteraction.selectedToInteract = true;
                currentPriority = interactable.priority;
                currentInteractionDistance = distanceWithPlayer;
            }
            else
            {
                // With two targets at priority 10, one 3 units away and one 2 units away, the
                // nearer one wins. A priority 5 target 1 unit away would not replace either.
                if (currentPriority < interactable.priority || (currentPriority == interactable.priority && distanceWithPlayer < currentInteractionDistance))
                {
                    currentInteraction.selectedToInteract = false;
                    currentInteraction = interactable;
                    currentPriority = interactable.priority;
                    currentInteractionDistance = distanceWithPlayer;
                }
            }
        }
    }
}
