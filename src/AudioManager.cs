/*
 * A central sound player reached through the static ins. Each one-shot copies audioTemp under this
 * object, configures and plays it, and records it in playingList so mute changes reach it. It is
 * removed from the list after the clip's length and, if asked, destroyed half a second later. The
 * background source self fades in or out in steps over about 3.3 seconds, and toggleMute flips the
 * mute flag and swaps the two button objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager ins;

    public GameObject audioTemp;

    public bool mute;
    public AudioSource self;

    public List<AudioSource> playingList;

    public GameObject muteB, unmuteB;

    public AudioClip click;

    private void Awake()
    {
        ins = this;
    }

    void Start()
    {
    }

    /// <summary>
    /// Plays on a source the caller supplies, which is destroyed after the clip only when destroy
    /// is true.
    /// </summary>
    public void playAudio(string clipName, AudioSource source, float volume = 0, bool destroy = false,
        bool loopType = false)
    {
        play(clipName, source, volume, destroy, loopType);
    }

    /// <summary>
    /// Plays a clip on a fresh, unpooled source under this object; volume 0 by default means
    /// callers must pass a volume to hear it.
    /// </summary>
    public void playAudio(AudioClip clip, float volume = 0, bool destroy = true, bool loopType = false)
    {
        GameObject temp = Instantiate(audioTemp);
        temp.transform.SetParent(transform);

        AudioSource source = temp.GetComponent<AudioSource>();

        source.playOnAwake = false;
        source.loop = loopType;
        source.volume = volume;
        source.clip = clip;

        if (mute)
        {
            source.mute = true;
        }
        else
        {
            source.mute = false;
        }

        if (!playingList.Contains(source))
        {
            playingList.Add(source);
        }

        // Non-looping sources leave playingList once their clip length has passed. Looping ones
        // stay listed, so later mute toggles still reach them.
        if (!loopType)
        {
            removeObj(source);
        }

        if (destroy)
        {
            // The extra half second keeps the object alive past the clip's end. The clip must not
            // be null, because its length is read here.
            Destroy(source.gameObject, source.clip.length + .5f);
        }

        source.Play();
    }

    /// <summary>
    /// Creates a fresh source and lets play choose the clip by name. The object is destroyed after
    /// playback unless it loops.
    /// </summary>
    public void playAudio(string clipName, float volume = 0, bool loopType = false)
    {
        GameObject temp = Instantiate(audioTemp);
        temp.transform.SetParent(transform);

        AudioSource source = temp.GetComponent<AudioSource>();
        source.playOnAwake = false;
        source.loop = loopType;
        play(clipName, source, volume, !loopType, loopType);
    }

    void play(string clipName, AudioSource source, float volume = 0, bool destroy = false, bool loop = false)
    {
        // Names are matched exactly and case-sensitively. An unknown name prints a message and
        // returns before anything is played, registered or scheduled for destruction.
        switch (clipName)
        {
            case "Click":
                source.clip = click;
                break;
            case "capture":
                break;
            default:
                print("Clip Not Found");
                return;
        }

        source.loop = loop;
        source.volume = volume;
        source.Play();

        if (mute)
        {
            source.mute = true;
        }
        else
        {
            source.mute = false;
        }

        if (!playingList.Contains(source))
        {
            playingList.Add(source);
        }

        if (!loop)
        {
            removeObj(source);
        }

        if (destroy)
        {
            Destroy(source.gameObject, source.clip.length + .5f);
        }
    }

    void removeObj(AudioSource source)
    {
        StartCoroutine(_removeObj(source));
    }

    IEnumerator _removeObj(AudioSource source)
    {
        // Waits the clip's length in scaled time before removing the source from the list.
        yield return new WaitForSeconds(source.clip.length);

        try
        {
            playingList.Remove(source);
        }
        catch { }
    }

    public void playBg()
    {
        StartCoroutine("_playBg");
    }

    IEnumerator _playBg()
    {
        if (!playingList.Contains(self))
        {
            playingList.Add(self);
        }

        self.Play();

        // Eleven steps from 0 to 1 in steps of 0.1, 0.3 seconds apart, so the fade-in takes about
        // 3.3 seconds.
        for (int i = 0; i <= 10; i++)
        {
            self.volume = i * 0.1f;
            yield return new WaitForSeconds(0.3f);
        }

        self.volume = 1;
    }

    public void stopBg()
    {
        StartCoroutine("_stopBg");
    }

    IEnumerator _stopBg()
    {
        if (playingList.Contains(self))
        {
            playingList.Remove(self);
        }

        // Fades down in reverse order and waits before each step, so Stop runs about 3.3 seconds
        // after the call.
        for (int i = 10; i >= 0; i--)
        {
            yield return new WaitForSeconds(0.3f);
            self.volume = i * 0.1f;
        }

        self.Stop();
    }

    public void toggleMute()
    {
        if (mute)
        {
            unMuteScene();
            unmuteB.SetActive(false);
            muteB.SetActive(true);
            // The click plays only when unmuting, after mute has been cleared, so it can be heard;
            // muting plays no click.
            playAudio("Click", 1f);
        }
        else
        {
            muteScene();
            unmuteB.SetActive(true);
            muteB.SetActive(false);
        }
    }

    /// <summary>
    /// Mute reaches only the sources in playingList plus self. The flag makes sources created later
    /// start muted.
    /// </summary>
    public void muteScene()
    {
        for (int i = 0; i < playingList.Count; i++)
        {
            playingList[i].mute = true;
        }

        mute = true;
        self.mute = true;
    }

    public void unMuteScene()
    {
        for (int i = 0; i < playingList.Count; i++)
        {
            playingList[i].mute = false;
        }

        mute = false;
        self.mute = false;
    }
}
