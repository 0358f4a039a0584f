using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the clips found under "Sound/" in Resources: one background source, and one effect
/// source per clip name.
/// </summary>
public class SoundManager : Singleton<SoundManager>
{
    private AudioSource bgSource;
    private Dictionary<string, AudioSource> effectSources = new Dictionary<string, AudioSource>();

    private AudioSource EffectSource(string name)
    {
        AudioSource source;
        if (!effectSources.TryGetValue(name, out source))
        {
            source = gameObject.AddComponent<AudioSource>();
            source.clip = Resources.Load<AudioClip>("Sound/" + name);
            effectSources[name] = source;
        }
        return source;
    }

    public void PlayEffectSound(string name)
    {
        AudioSource source = EffectSource(name);
        source.loop = false;
        source.Play();
    }

    /// <summary>
    /// A loop already playing under this name goes on instead of starting again.
    /// </summary>
    public void LoopEffectSound(string name)
    {
        AudioSource source = EffectSource(name);
        if (source.loop && source.isPlaying)
        {
            return;
        }
        source.loop = true;
        source.Play();
    }

    public void StopEffectSound(string name)
    {
        AudioSource source;
        if (effectSources.TryGetValue(name, out source))
        {
            source.Stop();
        }
    }

    public void PlayBGSound(string name)
    {
        if (bgSource == null)
        {
            bgSource = gameObject.AddComponent<AudioSource>();
        }
        bgSource.clip = Resources.Load<AudioClip>("Sound/" + name);
        bgSource.loop = true;
        bgSource.Play();
    }

    public void StopBGSound()
    {
        if (bgSource != null)
        {
            bgSource.Stop();
        }
    }
}
