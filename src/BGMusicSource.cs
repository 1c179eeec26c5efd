/*
 * Plays the first clip of BGMusic on a looping AudioSource added at runtime, raising the volume
 * from 0 to 1 and, after FadeOut, lowering it until the GameObject destroys itself.
 */
using UnityEngine;

/* Internal class for dealing with cross-fading of background music of farm levels
 */ 
public class BGMusicSource : MonoBehaviour
{
    enum State
    {
        FadingIn,
        Playing,
        FadingOut
    }

    public FarmSound BGMusic;
    private AudioSource source;

    private State state = State.FadingIn;

    /// <summary>
    /// At 0.25 per second a fade-in takes 4 seconds; at 0.5 per second a fade-out from full volume
    /// takes 2 seconds.
    /// </summary>
    private float fadeInSpeed = 0.25f;
    private float fadeOutSpeed = 0.5f;

    public bool hasAudioSource
    {
        get
        {
            return (source != null);
        }
    }

    void Update()
    {
        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
        }

        // Restarts at volume 0 whenever playback stops, so the fade-in state applies again.
        if (source.isPlaying == false)
        {
            source.volume = 0.0f;
            source.clip = BGMusic.clips[0];
            source.loop = true;
            source.Play();
        }

        if (state == State.FadingIn)
        {
            // Clamps to exactly 1 when the next step would overshoot, then stops fading.
            if (1.0f - source.volume < Time.deltaTime * fadeInSpeed)
            {
                source.volume = 1.0f;
                state = State.Playing;
            }
            else
            {
                source.volume += Time.deltaTime * fadeInSpeed;
            }
        }
        
        if (state == State.FadingOut)
        {
            // Destroys the object once the next step would go below zero, which also removes the
            // added AudioSource.
            if (Time.deltaTime * fadeOutSpeed > source.volume)
            {
                Destroy(gameObject);
            }
            else
            {
                source.volume -= Time.deltaTime * fadeOutSpeed;
            }
        }
    }

    public void FadeOut()
    {
        state = State.FadingOut;
    }

    public void FadeIn()
    {
        state = State.FadingIn;
    }
}
