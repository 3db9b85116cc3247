using UnityEngine;

[CreateAssetMenu(fileName = "FishDialogue", menuName = "Narrative/FishDialogue", order = 3)]
public class FishDialogue : ScriptableDialogue
{
    [SerializeField]
    FishData fishAttached;

    public FishData FishAttached => fishAttached;
}
