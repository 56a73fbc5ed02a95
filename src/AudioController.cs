/*
 * Plays background music and sound effects as a persistent singleton. Mute states are read from
 * DataManager at Start and then updated through DataManager's events. Music changes fade the
 * volume out, swap the clip and fade back in using coroutines. Effects go through separate
 * AudioSources: a normal one at pitch 1, one with random pitch, and a coin source whose pitch
 * climbs during a quick run of pickups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioController : MonoBehaviour
{
    public static AudioController instance;

    /// <summary>
    /// Cached mute flags; every effect method checks sMute before playing.
    /// </summary>
    private bool sMute, mMute;

    /// <summary>
    /// Separate sources let the pitched and coin effects change pitch without altering normal
    /// effects or music.
    /// </summary>
    [SerializeField] AudioSource musicSource, soundSourceNormal, soundSourcePitched, soundSourceCoin;

    [Header("MUSIC")]

    [SerializeField] AudioClip mainTheme;
    [SerializeField] AudioClip gameTheme;

    [Header("NONGAME")]

    [SerializeField] AudioClip buttonClip;
    [SerializeField] AudioClip playBtnClip;
    [SerializeField] AudioClip popUpUpClip, popUpDownClip, buyClip, circleUpClip, circleDownClip;

    [Header("GAME")]

    [SerializeField] AudioClip gameOverClip, winClip, throwClip, failClip, contactClip, coinClip;


    /// <summary>
    /// Only the first instance registers and survives scene loads; later copies are destroyed.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }

    /// <summary>
    /// Applies the stored music mute once; when not muted, MuteMusic starts playback with a
    /// one-second fade-in.
    /// </summary>
    void Start()
    {
        sMute = DataManager.instance.soundMute;
        mMute = DataManager.instance.musicMute;

        MuteMusic(mMute);
    }

    /// <summary>
    /// Volume drops to 0 first, then lerps from `from` to `to` over `speed` seconds. The final
    /// assignment pins the exact target. If speed is 0 or less the loop never runs and the volume
    /// jumps straight to `to`.
    /// </summary>
    IEnumerator MusicTo(float from, float to, float speed)
    {
        musicSource.volume = 0;

        float t = 0;

        while (t < speed)
        {
            t += Time.deltaTime;
            musicSource.volume = Mathf.Lerp(from, to, t / speed);

            yield return null;
        }
        
        musicSource.volume = to;       
    }

    public void MusicVolumeTo(float from, float to, float speed)
    {
        StartCoroutine(MusicTo(from, to, speed));
    }

    void OnEnable()
    {
        // Subscribed in OnEnable and removed in OnDisable, so a disabled or destroyed controller
        // stops receiving mute changes.
        DataManager.OnSoundMuteChanged += MuteSound;
        DataManager.OnMusicMute += MuteMusic;
    }

    void OnDisable()
    {
        DataManager.OnSoundMuteChanged -= MuteSound;
        DataManager.OnMusicMute -= MuteMusic;
    }

    public void StoreMusicTime()
    {
        DataManager.instance.gameMusicSeconds = musicSource.time;
    }

    /// <summary>
    /// Reads the flag from DataManager rather than from a parameter. Muting pauses only the normal
    /// and pitched sources, and unmuting resumes nothing because effects are one-shots.
    /// </summary>
    void MuteSound()
    {
        sMute = DataManager.instance.soundMute;
        if (sMute)
        {
            soundSourceNormal.Pause();
            soundSourcePitched.Pause();
        }

    }

    /// <summary>
    /// Unmuting restarts the music and fades it from 0 to 1 over one second.
    /// </summary>
    void MuteMusic(bool mute)
    {
        mMute = mute;
        if (mMute)
        {
            musicSource.Pause();
        }
        else
        {
            musicSource.Play();
            MusicVolumeTo(0, 1, 1);
        }
    }

    public void MusicToMain()
    {
        StartCoroutine(ChangeMusic(mainTheme, 0, 0, 0.5f));
    }

    public void MusicToGame()
    {
        // Resumes the game theme at the position saved by StoreMusicTime.
        StartCoroutine(ChangeMusic(gameTheme, DataManager.instance.gameMusicSeconds, 0, 0.5f));
    }

    /// <summary>
    /// Fades from the current volume to 0 over speed seconds, waits pause seconds, swaps the clip
    /// at sTime and fades back to the original volume. For example, a volume of 0.8 with speed 0.5
    /// takes 0.5s to reach 0 and 0.5s to return to 0.8. When music is muted the clip changes but
    /// does not play.
    /// </summary>
    IEnumerator ChangeMusic(AudioClip to, float sTime = 0, float pause = 0, float speed = 0.5f)
    {
        float curV = musicSource.volume, t = 0;

        while (t < speed)
        {
            t += Time.deltaTime;
            musicSource.volume = Mathf.Lerp(curV, 0, t / speed);

            yield return null;
        }

        yield return new WaitForSeconds(pause);

        musicSource.clip = to;
        musicSource.time = sTime;
        if (!mMute)
            musicSource.Play();

        t = 0;
        
        while (t < speed)
        {
            t += Time.deltaTime;
            musicSource.volume = Mathf.Lerp(0, curV, t / speed);
            yield return null;
        }

        musicSource.volume = curV;
    }

    public void PlayButton()
    {
        PlaySoundNormal(buttonClip);
    }

    public void PlayPlayBtn()
    {
        PlaySoundNormal(playBtnClip);
    }

    public void PlayPopUpUp()
    {
        PlaySoundNormal(popUpUpClip);
    }

    public void PlayPopUpDown()
    {
        PlaySoundNormal(popUpDownClip);
    }

    public void PlayCircleUp()
    {
        PlaySoundNormal(circleUpClip);
    }

    public void PlayCircleDown()
    {
        PlaySoundNormal(circleDownClip);
    }

    public void PlayBuyBtn()
    {
        PlaySoundNormal(buyClip);
    }

    public void PlayGameOver()
    {
        PlaySoundNormal(gameOverClip);
    }

    public void PlayWin()
    {
        PlaySoundNormal(winClip);
    }

    public void PlayThrow()
    {
        PlaySoundPitched(throwClip);
    }

    public void PlayContact()
    {
        PlaySoundPitched(contactClip);
    }

    public void PlayFail()
    {
        PlaySoundPitched(failClip);
    }

    IEnumerator PlayWithDelay(AudioClip clip, float delay)
    {
        yield return new WaitForSeconds(delay);
        PlaySoundNormal(clip);
    }

    /// <summary>
    /// Coin streak state: each pickup within one second of the previous one raises the pitch by
    /// 0.01, and a quiet second resets it to 1. For example, three quick coins play at 1.00, 1.01
    /// and 1.02.
    /// </summary>
    float coinPitchTime = 0, coinPitchFloat = 1;
    bool coinPitchedBool = false;
    IEnumerator CoinPitch()
    {
        coinPitchedBool = true;
        while(coinPitchTime > 0)
        {
            coinPitchTime -= Time.deltaTime;
            yield return null;
        }
        coinPitchFloat = 1;
        coinPitchedBool = false;
    }

    public void PlayPickUPCoin()
    {
        if (!sMute)
        {
            soundSourceCoin.pitch = coinPitchFloat;
            soundSourceCoin.PlayOneShot(coinClip);


            coinPitchTime = 1;
            // Every pickup resets the one-second timer, but the countdown coroutine starts only
            // when none is running, so a single countdown covers the whole streak.
            if (!coinPitchedBool)
            {
                StartCoroutine(CoinPitch());
            }
            // Raised after playing, so the increase applies to the next coin.
            coinPitchFloat += 0.01f;
        }
    }

    public void PlayShoot(int index)
    {
    }

    void PlaySoundPitched(AudioClip clip)
    {
        if (!sMute)
        {
            // The int overload of Random.Range excludes its maximum, so the pitch falls between
            // 0.90 and 1.09 in steps of 0.01.
            PlaySoundPitched(clip, 1, Random.Range(90, 110) / 100f);
        }
    }

    void PlaySoundPitched(AudioClip clip, float gain = 1)
    {
        if (!sMute)
        {
            PlaySoundPitched(clip, gain, Random.Range(90, 110) / 100f);
        }
    }

    /// <summary>
    /// Volume and pitch are set on the shared pitched source before each one-shot.
    /// </summary>
    void PlaySoundPitched(AudioClip clip, float gain = 1, float pitch = 1)
    {
        if (!sMute)
        {
            soundSourcePitched.volume = gain;
            soundSourcePitched.pitch = pitch;
            soundSourcePitched.PlayOneShot(clip);
        }

    }
    void PlaySoundNormal(AudioClip clip, float gain = 1)
    {
        if (!sMute)
        {
            soundSourceNormal.volume = gain;
            // Pitch is reset to 1 on every play, so normal effects never inherit a pitch.
            soundSourceNormal.pitch = 1;
            soundSourceNormal.PlayOneShot(clip);
        }

    }

}
