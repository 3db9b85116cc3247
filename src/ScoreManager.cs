using System.Collections.Generic;
using UnityEngine;

public class ScoreManager : MonoSingleton<ScoreManager>
{
    int score;
    public int Score => score;

    public void ScoreFish(FishData fish)
    {
        score += GetBonusFishes().Contains(fish) ? fish.BaseScore * 2 : fish.BaseScore;
    }

    public List<FishData> GetBonusFishes()
    {
        return MonoSingleton<VillagerManager>.Instance.Villagers.ConvertAll(x => x.WantedFish);
    }
}
