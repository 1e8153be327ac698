/*
 * Holds three AudioSources (looping background music, sound effects, voice) on one GameObject that
 * the Instance getter creates on first use and keeps across scene loads. Every play call looks its
 * clip up through FileManager.Instance.GetAudioClip by path, and integer ids are first turned into
 * zero-padded paths. Background music remembers its requested path and base volume, so a repeated
 * request is ignored and a fade can always restore the volume. At most one fade coroutine is
 * tracked, in _bgmFade. Effect and voice calls can take a callback that a coroutine runs after the
 * clip's length.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// BGM, SE and voice player. Persistent lazy singleton, never placed in a scene.
/// Scenario ids map to files by number: bgm 3 is "sounds/bgms/bgm003", se 3 "sounds/ses/se003",
/// voice 3 "sounds/voices/voice003" (src has no id table).
/// </summary>
public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Only the Instance getter assigns this. AddComponent runs Awake at once, so the three sources
    /// exist before the getter returns.
    /// </summary>
    static AudioManager mInstance = null;

    AudioSource _bgm;
    AudioSource _se;
    AudioSource _voice;
    /// <summary>
    /// Path of the last requested track, or empty after StopBgm. It is compared even when the clip
    /// failed to load.
    /// </summary>
    string _bgmPath = string.Empty;
    /// <summary>
    /// Base music volume read from PlayerPrefs. Fades scale down from it, and every start or stop
    /// puts it back.
    /// </summary>
    float _bgmVolume;
    /// <summary>
    /// Handle of the running fade-out, or null when no fade is running.
    /// </summary>
    Coroutine _bgmFade;

    public static AudioManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                GameObject go = new GameObject("AudioManager");
                mInstance = go.AddComponent<AudioManager>();
                DontDestroyOnLoad(go);
            }
            return mInstance;
        }
    }

    void Awake()
    {
        _bgm = gameObject.AddComponent<AudioSource>();
        // Only the music source loops; effects and voice play once.
        _bgm.loop = true;
        _se = gameObject.AddComponent<AudioSource>();
        _voice = gameObject.AddComponent<AudioSource>();
        // Reads the saved volumes. Call it again after the settings change, because nothing else
        // rereads PlayerPrefs.
        SetVolume();
    }

    /// <summary>
    /// 音量設定（SoundsDialog と同じ初期値）
    /// </summary>
    public void SetVolume()
    {
        _bgmVolume = PlayerPrefs.GetFloat("sounds_bgm", 0.5f);
        _bgm.volume = _bgmVolume;
        _se.volume = PlayerPrefs.GetFloat("sounds_se", 0.5f);
        _voice.volume = PlayerPrefs.GetFloat("sounds_voice", 1f);
    }

    public void PlayBgm(int id)
    {
        // The format only pads: id 7 gives "bgm007", and id 1234 keeps all four digits.
        PlayBgm(string.Format("sounds/bgms/bgm{0:000}", id));
    }

    /// <summary>
    /// The BGM already playing is not restarted.
    /// </summary>
    public void PlayBgm(string path)
    {
        if (path == _bgmPath) return;
        // The fade is cancelled first; otherwise its coroutine would later stop the new track or
        // keep lowering its volume.
        StopBgmFade();
        _bgmPath = path;
        _bgm.Stop();
        // Restores the base volume in case an earlier fade left it lowered.
        _bgm.volume = _bgmVolume;
        _bgm.clip = FileManager.Instance.GetAudioClip(path);
        _bgm.Play();
    }

    public void StopBgm(float fade = 0f)
    {
        // The path is cleared before fading, so asking for the same track during the fade starts
        // it again and cancels the fade.
        _bgmPath = string.Empty;
        StopBgmFade();
        // A fade of zero or less stops at once.
        if (fade <= 0f)
        {
            _bgm.Stop();
            return;
        }
        _bgmFade = StartCoroutine(FadeOutBgm(fade));
    }

    public void PlaySE(int id)
    {
        PlaySE(string.Format("sounds/ses/se{0:000}", id));
    }

    public void PlaySE(string path, Action onEnd = null)
    {
        Play(_se, path, onEnd);
    }

    /// <summary>
    /// Plays over the other sounds without stopping them.
    /// </summary>
    public void PlaySEOneShot(string path, Action onEnd = null)
    {
        AudioClip clip = FileManager.Instance.GetAudioClip(path);
        // A missing clip plays nothing, but onEnd is still scheduled.
        if (clip != null) _se.PlayOneShot(clip);
        StartCoroutine(CallOnEnd(clip, onEnd));
    }

    public void StopSE()
    {
        _se.Stop();
    }

    public void PlayVoice(int id)
    {
        PlayVoice(string.Format("sounds/voices/voice{0:000}", id));
    }

    public void PlayVoice(string path, Action onEnd = null)
    {
        Play(_voice, path, onEnd);
    }

    public void StopVoice()
    {
        _voice.Stop();
    }

    void Play(AudioSource source, string path, Action onEnd)
    {
        AudioClip clip = FileManager.Instance.GetAudioClip(path);
        // The old clip is stopped even when the new one is missing.
        source.Stop();
        source.clip = clip;
        if (clip != null) source.Play();
        // The callback is timed by the clip length. Stopping the source early does not cancel it.
        StartCoroutine(CallOnEnd(clip, onEnd));
    }

    // onEnd fires after the clip's length, or on the next frame when the clip is missing or empty.
    IEnumerator CallOnEnd(AudioClip clip, Action onEnd)
    {
        if (onEnd == null) yield break;
        if (clip != null && clip.length > 0f)
        {
            yield return new WaitForSeconds(clip.length);
        }
        else
        {
            yield return null;
        }
        onEnd();
    }

    IEnumerator FadeOutBgm(float fade)
    {
        // Time advances by Time.deltaTime. Example: with fade 2 and t 0.5, volume is base × 0.75.
        for (float t = 0f; t < fade; t += Time.deltaTime)
        {
            _bgm.volume = _bgmVolume * (1f - t / fade);
            yield return null;
        }
        _bgm.Stop();
        // The volume is restored after stopping, so the next PlayBgm starts at the base level.
        _bgm.volume = _bgmVolume;
        _bgmFade = null;
    }

    void StopBgmFade()
    {
        if (_bgmFade == null) return;
        StopCoroutine(_bgmFade);
        _bgmFade = null;
        _bgm.volume = _bgmVolume;
    }
}
