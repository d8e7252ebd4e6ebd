/*
 * Asset holding a pool of clips plus a priority, a volume and a pitch range, handing out a random
 * clip and pitch on each request.
 */
using UnityEngine;

public class AudioClipSet : ScriptableObject
{
    [SerializeField] AudioClip[] clips;
    [SerializeField] int priority;
    [SerializeField] float volume = 1f;
    [SerializeField] Vector2 pitchRange = Vector2.one;

    public int Priority
    {
        get { return priority; }
    }

    public float Volume
    {
        get { return volume; }
    }

    public AudioClip GetRandomClip()
    {
        // Integer Range excludes the maximum, so every clip is equally likely; the array needs at
        // least one clip.
        return clips[UnityEngine.Random.Range(0, clips.Length)];
    }

    public float GetRandomPitch()
    {
        // Float Range; the default pitch range of (1,1) always yields a pitch of 1.
        return UnityEngine.Random.Range(pitchRange.x, pitchRange.y);
    }
}
