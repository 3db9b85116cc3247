/*
 * Pairs one fish type with a count that never goes below zero through Amount, plus events for
 * stacking and removal.
 */
using UnityEngine;
using UnityEngine.Events;

public class InventoryFish
{
    public UnityEvent OnFishStacked;
    public UnityEvent OnFishRemoved;
    
    public readonly FishData fishData;
    int amount;

    public InventoryFish(FishData fishData, int amount)
    {
        OnFishStacked = new UnityEvent();
        OnFishRemoved = new UnityEvent();
        this.fishData = fishData;
        this.amount = amount;
    }

    public int Amount
    {
        get => amount;
        // For example, 3 minus 10 stores 0.
        set => amount = Mathf.Max(0, value);
    }
}
