/*
 * Holds one dialogue line's text, speaker ID and display coordinates, serializable so the Unity
 * inspector can edit it.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public struct Sentence
{
    /// <summary>
    /// The inspector shows this as a multi-line box, 3 to 5 lines tall.
    /// </summary>
    [TextArea(3, 5)]
    public string text;
    public string speakerID;
    public DialogueDisplay.COORDINATES coordinates;

}
