using UnityEngine;

/// <summary>
/// Plays the game's sounds: motor and marchatras loop on sources of their own until stopped; every
/// other sound plays once over whatever is playing. Exposed as Instance for the scene.
/// </summary>
public class SoundsManager : MonoBehaviour
{
    public static SoundsManager Instance;

    public enum sounds { arranque, motor, bocina, marchatras, boost, bricks, pisadas }

    /// <summary>
    /// One clip per member of sounds, in its order.
    /// </summary>
    public AudioClip[] Clips;

    public AudioSource effectsSource;
    public AudioSource motorSource;
    public AudioSource marchaSource;

    private void Awake()
    {
        Instance = this;
    }

    public void PlaySound(sounds sound, float volume)
    {
        AudioClip clip = Clips[(int)sound];
        if (sound == sounds.motor)
            PlayLoop(motorSource, clip, volume);
        else if (sound == sounds.marchatras)
            PlayLoop(marchaSource, clip, volume);
        else
            effectsSource.PlayOneShot(clip, volume);
    }

    private void PlayLoop(AudioSource source, AudioClip clip, float volume)
    {
        source.clip = clip;
        source.volume = volume;
        source.loop = true;
        source.Play();
    }

    public void StopMotor()
    {
        motorSource.Stop();
    }

    public void StopMarcha()
    {
        marchaSource.Stop();
    }
}
