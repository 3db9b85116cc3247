using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScoreDisplayManager : MonoSingleton<ScoreDisplayManager>
{
    [SerializeField] private GameObject scoreScreen;
    [SerializeField] private ScoreFishAudio fishEntryPrefab;
    [SerializeField] private Transform fishEntryParent;
    [SerializeField] private TextMeshProUGUI scoreText;
    [SerializeField] private Button leaveButton;
    [SerializeField] private float timePerFish = 0.5f;

    public void ExecuteScoreScreen(FishData[] fishes, List<FishData> bonusFishes)
    {
        scoreScreen.SetActive(true);
        AudioManager audio = Singleton<CharactersSystem>.Instance.LocalPlayer.Audio;
        audio.ChangeSnapshot(audio.ScoreSnapshot, 0.5f);
        StartCoroutine(ScoreScreenC(fishes, bonusFishes));
    }

    IEnumerator ScoreScreenC(FishData[] fishes, List<FishData> bonusFishes)
    {
        scoreText.text = "";
        foreach (FishData fish in fishes)
        {
            bool bonus = bonusFishes.Contains(fish);
            ScoreFishAudio entry = Instantiate(fishEntryPrefab, fishEntryParent);
            entry.GetComponent<Image>().sprite = fish.Icon;
            entry.transform.Find("bonus").gameObject.SetActive(bonus);
            entry.SetUp(bonus);
            yield return new WaitForSeconds(timePerFish);
        }
        scoreText.text = ScoreManager.Instance.Score.ToString();
        leaveButton.onClick.AddListener(NetworkManager.Instance.LeaveRoom);
    }
}
