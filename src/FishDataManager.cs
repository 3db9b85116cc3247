/*
 * At initialization, maps fish ids to the FishData assets in a serialized list so they can be
 * looked up by id.
 */
using System.Collections.Generic;
using UnityEngine;

public class FishDataManager : MonoSingleton<FishDataManager>
{

    [SerializeField] protected List<FishData> m_fishes;
    protected Dictionary<int, FishData> m_fishDic;
    protected override void Initialize()
    {
        base.Initialize();
        m_fishDic = new Dictionary<int, FishData>();

        foreach (FishData fish in m_fishes)
        {
            // A duplicate id makes Dictionary.Add throw, and GetFish throws KeyNotFoundException
            // for an unknown id.
            m_fishDic.Add(fish.Id, fish);
        }
    }

    public FishData GetFish(int fishId)
    {
        return m_fishDic[fishId];
    }
}
