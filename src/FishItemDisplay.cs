using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FishItemDisplay : MonoBehaviour
{
    [SerializeField] private Image icon;
    [SerializeField] private TextMeshProUGUI amountText;
    [SerializeField] private Button button;
    private InventoryFish inventoryFish;

    private void Awake()
    {
        button.onClick.AddListener(OnClick);
    }

    public void SetInventoryFish(InventoryFish fish)
    {
        if (inventoryFish != null)
        {
            inventoryFish.OnFishStacked.RemoveListener(Refresh);
            inventoryFish.OnFishRemoved.RemoveListener(Refresh);
        }

        inventoryFish = fish;

        if (inventoryFish != null)
        {
            inventoryFish.OnFishStacked.AddListener(Refresh);
            inventoryFish.OnFishRemoved.AddListener(Refresh);
        }
        Refresh();
    }

    void Refresh()
    {
        icon.enabled = inventoryFish != null;
        icon.sprite = inventoryFish != null ? inventoryFish.fishData.Icon : null;
        amountText.text = inventoryFish != null ? inventoryFish.Amount.ToString() : "";
    }

    void OnClick()
    {
        if (inventoryFish == null || !CauldronManager.Instance.CauldronActive)
            return;

        CauldronManager.Instance.AddIngredient(inventoryFish.fishData);
        Singleton<CharactersSystem>.Instance.LocalPlayer.RemoveFishRPC(inventoryFish.fishData, 1);
    }
}
