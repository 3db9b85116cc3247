/*
 * Plays either a success or a fail sound with a slightly random pitch.
 */
using UnityEngine;

public class ScoreFishAudio : MonoBehaviour
{
    public AudioSource source;
    public AudioClip success;
    public AudioClip fail;

    public void SetUp(bool successFish)
    {
        source.clip = successFish ? success : fail;
        // Pitch is picked from 0.9 to 1.2 so that repeated sounds do not sound identical.
        source.pitch = Random.Range(0.9f, 1.2f);
        source.Play();
    }
}
