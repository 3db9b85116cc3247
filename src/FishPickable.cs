/*
 * Turns a networked pickup into a caught fish: the owning client checks each frame whether the
 * nearest character is within pickRadius, gives it one fish and network-destroys the object.
 * SetDataRPC tells every client which fish to show by id.
 */
using UnityEngine;
using Photon.Pun;

public class FishPickable : MonoBehaviourPun
{
    public float pickRadius;
    public FishData fishData;
    public SpriteRenderer spriteRenderer;

    // Update is called once per frame
    void Update()
    {
        if (!photonView.IsMine) return;

        CharacterManager cm =
            Singleton<CharactersSystem>.Instance.GetNearestCharacter(transform.position);

        if (cm != null)
        {
            float sqrDistance = (cm.transform.position - transform.position).sqrMagnitude;
            // Compares squared lengths, so a radius of 2 means a squared distance under 4.
            if (sqrDistance < pickRadius * pickRadius)
            {
                cm.AddFishRPC(fishData, 1);
                PhotonNetwork.Destroy(gameObject);
            }
        }
    }

    public void SetDataRPC(FishData fish)
    {
        photonView.RPC(
            nameof(SetDataInternal), RpcTarget.All, fish.Id
        );
    }

    [PunRPC]
    protected void SetDataInternal(int fishId)
    {
        fishData = MonoSingleton<FishDataManager>.Instance.GetFish(fishId);
        spriteRenderer.sprite = fishData.Icon;
    }
}
