/*
 * Shows the network room name in upper case on a banner text when the scene starts.
 */
using TMPro;
using UnityEngine;

public class BannerNameManager : MonoBehaviour
{
    public TextMeshPro bannerText;
    void Start()
    {
        bannerText.text = NetworkManager.Instance.RoomName.ToUpper();
    }

    void Update()
    {
        
    }
}
