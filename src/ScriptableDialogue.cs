using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "Dialogue", menuName = "Narrative/Dialogue", order = 2)]
public class ScriptableDialogue : ScriptableObject
{
    public List<Sentence> sentences = new List<Sentence>();
}
