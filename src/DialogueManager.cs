using System.Collections;
using UnityEngine;

public class DialogueManager : MonoSingleton<DialogueManager>
{
    const string FISH_VARIABLE = "[fish]";

    public float maxDialogueDistance = 4;
    [HideInInspector]
    public Vector3 dialogueOrigin;
    FishDialogue currentDialogue;

    public float DistanceToPlayer()
    {
        return Vector3.Distance(dialogueOrigin, Singleton<CharactersSystem>.Instance.LocalPlayer.transform.position);
    }

    public Coroutine StartDialogue(FishDialogue dialogue, DialogueRole[] roles)
    {
        return StartCoroutine(DialogueC(dialogue, roles));
    }

    IEnumerator DialogueC(FishDialogue dialogue, DialogueRole[] roles)
    {
        currentDialogue = dialogue;
        foreach (Sentence sentence in dialogue.sentences)
        {
            DialogueRole role = System.Array.Find(roles, x => x.characterProfile.ID == sentence.speakerID);
            yield return MonoSingleton<BasicTextDisplay>.Instance.DisplaySentence(sentence, role);
        }
        currentDialogue = null;
    }

    public string FillDialogueVariables(string text)
    {
        if (currentDialogue == null)
            return text;
        return text.Replace(FISH_VARIABLE, currentDialogue.FishAttached.FishName);
    }
}
