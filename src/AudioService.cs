using UnityEngine;

/// <summary>
/// Plays the sounds in Resources "Sounds/": effects once, and the looped music behind
/// GameSystem's BGM calls.
/// </summary>
public class AudioService : MonoBehaviour
{
    private AudioSource seSource;
    private AudioSource bgmSource;

    void Awake()
    {
        this.seSource = this.gameObject.AddComponent<AudioSource>();
        this.bgmSource = this.gameObject.AddComponent<AudioSource>();
        this.bgmSource.loop = true;
    }

    public void Play(string name)
    {
        this.seSource.PlayOneShot(LoadClip(name));
    }

    public void PlayBgm(string name)
    {
        this.bgmSource.clip = LoadClip(name);
        this.bgmSource.Play();
    }

    public void StopBgm()
    {
        this.bgmSource.Stop();
    }

    private static AudioClip LoadClip(string name)
    {
        return Resources.Load<AudioClip>(string.Format("Sounds/{0}", name));
    }
}
