using UnityEngine;

public class DialogueRole : MonoBehaviour
{
    public CharacterProfile characterProfile;
}
