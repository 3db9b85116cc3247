/*
 * Starts the day cycle timer each time a collider with a CharacterManager enters this trigger.
 */
using UnityEngine;

public class TimerStartTrigger : MonoBehaviour
{
    public DayCycleManager dayCycleManager;

    private void OnTriggerEnter(Collider other)
    {
        if(other.GetComponent<CharacterManager>())
        {
            dayCycleManager.StartTimer();
        }

    }
}
