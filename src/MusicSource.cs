/*
 * Cycles a background music source through a fixed list of clips. Each ChangeSong call moves to
 * the next clip.
 */
using UnityEngine;

public class MusicSource : MonoSingleton<MusicSource>
{
    [SerializeField] private AudioClip[] songClips;
    [SerializeField] private AudioSource musicSource;
    private int songIndex = 0;

    public void ChangeSong()
    {
        // The index starts at 0 and is advanced before playing. With three clips, calls play
        // indices 1, 2, 0 and so on.
        songIndex++;
        if (songIndex >= songClips.Length)
            songIndex = 0;

        musicSource.Stop();
        musicSource.clip = songClips[songIndex];
        musicSource.Play();
    }
}
