/*
 * Builds Photon RoomOptions that are always open, taking visibility and player cap from the
 * arguments and adding optional custom properties.
 */
using ExitGames.Client.Photon;
using Photon.Realtime;
using System.Collections.Generic;
using UnityEngine;

public class RoomOptionsProvider
{
    public static RoomOptions CreateOptions(bool isPublic, byte maxPlayers, Dictionary<string, object> properties = null)
    {
        var options = new RoomOptions()
        {
            IsVisible = isPublic,
            IsOpen = true,
            MaxPlayers = maxPlayers
        };
        // Every given key goes into the room properties and into the lobby-visible key list, so
        // lobby listings expose all of them.
        if(properties != null)
        {
            Hashtable h = new Hashtable();
            List<string> keys = new List<string>();
            foreach (var kvp in properties)
            {
                h.Add(kvp.Key, kvp.Value);
                keys.Add(kvp.Key);
            }
            options.CustomRoomProperties = h;
            options.CustomRoomPropertiesForLobby = keys.ToArray();
        }
        return options;
    }
}
