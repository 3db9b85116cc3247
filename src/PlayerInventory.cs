/*
 * Keeps one InventoryFish per fish type. Adding stacks onto an existing entry or appends a new
 * one; removing lowers the count and drops the entry at zero. Each case raises the matching list
 * or entry event.
 */
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class PlayerInventory : MonoBehaviourPun
{
    public UnityEvent OnFishAdded;
    public UnityEvent OnFishRemoved;
    
    public List<InventoryFish> fishes = new List<InventoryFish>();

    public FishData[] fishDatas;

    public void AddFish(FishData fishData, int amount = 1)
    {
        InventoryFish inv = GetInventoryFish(fishData);
       
        if (inv != null)
        {
            // Abs makes negative amounts add too; a new entry instead stores amount as given.
            inv.Amount += Mathf.Abs(amount);
            inv.OnFishStacked.Invoke();
        }
        else
        {
            fishes.Add(new InventoryFish(fishData, amount));
            OnFishAdded.Invoke();
        }
    }
    
    public void RemoveFish(FishData fishData, int amount = 1)
    {
        InventoryFish inv = GetInventoryFish(fishData);
        
        if (inv != null)
        {
            inv.Amount -= Mathf.Abs(amount);
            // The entry's event fires before a possible removal, so listeners still find the entry
            // in the list.
            inv.OnFishRemoved.Invoke();
            if (inv.Amount <= 0)
            {
                fishes.Remove(inv);
                OnFishRemoved.Invoke();
            }
        }
    }

    public InventoryFish GetInventoryFish(FishData fishData)
    {
        // Returns the first entry whose fishData equals the argument, or null; an unknown fish
        // makes RemoveFish do nothing.
        return fishes.Find(x => x.fishData == fishData);
    }
    
    void Start()
    {
        
    }

    System.Collections.IEnumerator FishTrial()
    {
        yield return null;

        for (int i = 0; i < fishDatas.Length; i++)
        {
            AddFish(fishDatas[i], i + 1);
            yield return new WaitForSeconds(1);
        }

        yield return new WaitForSeconds(5);

        for (int i = 0; i < fishDatas.Length / 2; i++)
        {
            RemoveFish(fishDatas[i], 10);
            yield return new WaitForSeconds(1);
        }

        // Stops above index 0. With four entries it adds 1 to 4, then removes 10 from indices 0
        // and 1, then from 3, 2 and 1.
        for (int i = fishDatas.Length - 1; i > 0; i--)
        {
            RemoveFish(fishDatas[i], 10);
            yield return new WaitForSeconds(1);
        }
    }
}
