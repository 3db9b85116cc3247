/*
 * Bit flags for the reasons a character is blocked; they combine, and zero means unblocked.
 */
using UnityEngine;

[System.Flags]
public enum CharacterBlockingFlags
{
    NOT_BLOCKED = 0,
    PAUSE_UI_SHOWN = 1 << 0,
    MINIGAME = 1 << 1,
    NARRATIVE_SEQUENCE = 1 << 2,
    TUTORIAL = 1 << 3,
    INTERACTING = 1 << 4,
    TELEPORTING = 1 << 5,
    HIDDEN = 1 << 6
}
