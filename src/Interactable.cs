/*
 * Base for things the player can use. Subclasses implement Interact and may override CanInteract
 * or priority, which defaults to 10. During a hold, progress grows each frame by
 * deltaTime/holdDuration, so a holdDuration of 2 reaches 1 after two seconds. Completing the hold
 * resets progress and calls Interact. Disabling the object turns canInteract off.
 */
using UnityEngine;

public abstract class Interactable : MonoBehaviour
{
    public bool canInteract = true;
    public float holdDuration = 2;
    [HideInInspector]
    public bool selectedToInteract;
    public bool holdInteraction;
    float holdPercentage;

    public abstract void Interact();

    protected void Awake()
    {

    }

    protected virtual void OnDisable()
    {
        canInteract = false;
    }

    public virtual bool CanInteract()
    {
        return canInteract;
    }

    public virtual int priority { get { return 10; } }

    public virtual void HoldInteract()
    {
        holdPercentage += Time.deltaTime * (1 / holdDuration);
    }


    public virtual void OnHoldStart()
    {
        holdPercentage = 0;
    }

    public virtual void OnHoldCompleted()
    {
        holdPercentage = 0;
        Interact();
    }

    public virtual void OnHoldCanceled()
    {
        holdPercentage = 0;
    }

    public virtual float InteractionHoldPercentage => holdPercentage;
}
