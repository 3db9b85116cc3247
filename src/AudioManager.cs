/*
 * Holds mixer snapshots and an SFX mixer group for other code to use. ChangeSnapshot blends the
 * mixer to a chosen snapshot, and PlaySFXClip plays one-shot sounds on short-lived objects.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{
    [SerializeField] private AudioMixerSnapshot walkSnapshot;
    [SerializeField] private AudioMixerSnapshot fishSnapshot;
    [SerializeField] private AudioMixerSnapshot catchSnapshot;
    [SerializeField] private AudioMixerSnapshot scoreSnapshot;
    [SerializeField] private AudioMixerGroup sfxGroup;

    [SerializeField] private AudioClip catchSucces;

    public AudioMixerSnapshot WalkSnapshot { get => walkSnapshot; set => walkSnapshot = value; }
    public AudioMixerSnapshot FishSnapshot { get => fishSnapshot; set => fishSnapshot = value; }
    public AudioMixerSnapshot CatchSnapshot { get => catchSnapshot; set => catchSnapshot = value; }
    public AudioMixerSnapshot ScoreSnapshot { get => scoreSnapshot; set => scoreSnapshot = value; }

    public void ChangeSnapshot(AudioMixerSnapshot snapshot, float time)
    {
        // Blends the mixer from its current state to this snapshot over time seconds.
        snapshot.TransitionTo(time);
    }

    public AudioSource PlaySFXClip(AudioClip clip, float volume = 1)
    {
        // Each call gets its own object and AudioSource, so overlapping effects do not cut each
        // other off.
        GameObject source = new GameObject();
        AudioSource s = source.AddComponent<AudioSource>();
        s.clip = clip;
        s.volume = volume;
        s.outputAudioMixerGroup = sfxGroup;
        s.Play();
        // The object removes itself once the clip length has passed, so the returned source is
        // only usable until then.
        Destroy(s.gameObject, clip.length);
        return s;
    }
}
