/*
 * Plays one randomly chosen footstep clip at a random pitch between minPitch and maxPitch whenever
 * Footstep is invoked.
 */
using UnityEngine;

public class CharacterFootsteps : MonoBehaviour
{
    [SerializeField] public float minPitch = 1;
    [SerializeField] public float maxPitch = 1;
    public AudioSource audioSource;
    public AudioClip[] footsteps;
    
    void Footstep()
    {
        audioSource.pitch = Random.Range(minPitch, maxPitch);
        audioSource.PlayOneShot(footsteps[Random.Range(0, footsteps.Length)]);
    }
}
