/*
 * CharacterProfile is an asset holding an id and a text color. NarrativeCharacter is an
 * Interactable whose Interact does nothing; its only runtime work is copying its parent's local
 * scale every frame, when it has a parent.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CharacterProfile", menuName = "Narrative/CharacterProfile", order = 1)]

public class CharacterProfile : ScriptableObject
{
    [SerializeField]
    string id;

    [SerializeField]
    Color textColor;
    public string ID => id;
    public Color TextColor => textColor;
}

public class NarrativeCharacter : Interactable
{
    [SerializeField]
    CharacterProfile profile;

    [SerializeField]
    Transform dialogueBox;

    [SerializeField]
    ScriptableDialogue currentDialogue;

    public CharacterProfile Profile => profile;
    public Transform DialogueBox => dialogueBox;

    void Start()
    {
    }

    void Update()
    {
        if(transform.parent)
            transform.localScale = transform.parent.localScale;
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    private void OnDestroy()
    {
    }

    public override void Interact()
    {
    }
}
