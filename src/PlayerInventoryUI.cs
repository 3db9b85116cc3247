/*
 * Mirrors the local player's inventory into a fixed list of fish slot displays. Update polls until
 * a local player exists, then SetPlayerInventory hooks the add and remove events and draws once.
 * Each later change redraws every slot in order.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerInventoryUI : MonoBehaviour
{
    public List<FishItemDisplay> fishItemDisplays = new List<FishItemDisplay>();
    public PlayerInventory playerInventory;

    public void SetPlayerInventory(PlayerInventory playerInventory)
    {
        this.playerInventory = playerInventory;

        this.playerInventory.OnFishAdded.AddListener(UpdateInventoryUI);
        this.playerInventory.OnFishRemoved.AddListener(UpdateInventoryUI);

        UpdateInventoryUI();
    }

    public void UpdateInventoryUI()
    {
        for (int i = 0; i < fishItemDisplays.Count; i++)
        {
            // Slots past the last fish are cleared with null, and fish beyond the slot count go
            // unshown: with 3 fish and 5 slots, slots 0 to 2 get fish and 3 and 4 are emptied.
            if(i < playerInventory.fishes.Count)
            {
                fishItemDisplays[i].SetInventoryFish(playerInventory.fishes[i]);
            }
            else
            {
                fishItemDisplays[i].SetInventoryFish(null);
            }
        }
    }
    void Start()
    {

    }

    void Update()
    {
        // After one successful assignment playerInventory is no longer null, so the events are
        // hooked only once.
        if (playerInventory == null && Singleton<CharactersSystem>.Instance.LocalPlayer != null)
        {
            SetPlayerInventory(Singleton<CharactersSystem>.Instance.LocalPlayer.GetComponentInChildren<PlayerInventory>());
        }
    }
}
