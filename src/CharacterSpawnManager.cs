/*
 * Spawns the local player through NetworkManager at a random child spawn point with a small random
 * offset, unless a local player already exists.
 */
using Photon.Pun;
using UnityEngine;

public class CharacterSpawnManager : MonoBehaviourPun
{
    private void Start()
    {
        SpawnPlayer();
    }

    private void SpawnPlayer()
    {
        if (CharactersSystem.Instance.LocalPlayer != null)
        {
            return;
        }
        
        // GetComponentsInChildren includes this object's own Transform, so that transform is also
        // one of the candidates.
        var spawnPoints = GetComponentsInChildren<Transform>();
        Vector3 randomPos = new Vector3(Random.Range(-0.5f, 0.5f), 1, Random.Range(-0.5f, 0.5f));
        var spawnPoint = spawnPoints[Random.Range(0, spawnPoints.Length)].position;
        
        NetworkManager.Instance.SpawnObject<CharacterManager>("Player", spawnPoint + randomPos, Quaternion.identity);
    }
}
