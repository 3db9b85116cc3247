/*
 * Holds dialogue roles set in the inspector and hands them out as a new array.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogueContext : MonoBehaviour
{
    [SerializeField]
    List<DialogueRole> dialogueRoles = new List<DialogueRole>();
    public DialogueRole[] GetContextRoles()
    {
        return dialogueRoles.ToArray();
    }
}
