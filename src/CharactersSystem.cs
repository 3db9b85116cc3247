/*
 * Holds one local player and one other player and answers distance queries between them and a
 * point. When a slot is empty it falls back to the local player, or to null or zero. A second
 * AddOtherPlayer call replaces the first.
 */
using UnityEngine;

public class CharactersSystem : Singleton<CharactersSystem>
{
    public CharacterManager LocalPlayer { get; private set; }
    public CharacterManager OtherPlayer { get; private set; }

    public void AddLocalPlayer(CharacterManager player) 
    { 
        LocalPlayer = player;
    }

    public void AddOtherPlayer(CharacterManager player)
    {
        OtherPlayer = player;
    }

    public CharacterManager GetNearestCharacter(Vector3 pos)
    {
        if (LocalPlayer == null)
        {
            return null;
        }

        if (OtherPlayer == null)
        {
            return LocalPlayer;
        }

        // Squared distances keep the same ordering as true distances without needing a square
        // root; a tie goes to the local player.
        var localPlayerDistance = (LocalPlayer.transform.position - pos).sqrMagnitude;
        var otherPlayerDistance = (OtherPlayer.transform.position - pos).sqrMagnitude;

        if (localPlayerDistance <= otherPlayerDistance)
        {
            return LocalPlayer;
        }
        return OtherPlayer;
    }

    public CharacterManager GetFarthestCharacter(Vector3 pos)
    {
        if (LocalPlayer == null)
        {
            return null;
        }

        if (OtherPlayer == null)
        {
            return LocalPlayer;
        }

        var localPlayerDistance = (LocalPlayer.transform.position - pos).sqrMagnitude;
        var otherPlayerDistance = (OtherPlayer.transform.position - pos).sqrMagnitude;

        // A tie returns the local player here as well.
        if (localPlayerDistance >= otherPlayerDistance)
        {
            return LocalPlayer;
        }
        return OtherPlayer;
    }

    public Vector3 GetMidPointBetweenCharacters()
    {
        if (LocalPlayer == null)
        {
            return Vector3.zero;
        }

        if (OtherPlayer == null)
        {
            return LocalPlayer.transform.position;
        }

        // Example: local at (0,0,0) and other at (4,0,2) give a midpoint of (2,0,1).
        var midPoint = (OtherPlayer.transform.position - LocalPlayer.transform.position) * 0.5f;

        return LocalPlayer.transform.position + midPoint;
    }

}
