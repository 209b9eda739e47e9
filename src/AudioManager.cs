/*
 * Plays short sounds and one looping music track through two AudioSources on a single object that
 * is created on first use and kept across scene loads. Both volumes are read from PlayerPrefs when
 * a sound or track starts, and default to 1 when nothing is stored.
 */
using UnityEngine;

/// <summary>
/// Plays sounds once and loops the background music; both volumes are kept in PlayerPrefs.
/// </summary>
public class AudioManager : MonoBehaviour
{
    static AudioManager mInstance;

    AudioSource mSoundSource;
    AudioSource mMusicSource;

    public static AudioManager Instance
    {
        get
        {
            // Unity runs Awake inside AddComponent, so both sources exist before the new instance
            // is returned.
            if (mInstance == null)
            {
                mInstance = new GameObject("AudioManager").AddComponent<AudioManager>();
                DontDestroyOnLoad(mInstance.gameObject);
            }
            return mInstance;
        }
    }

    public float AudioSize
    {
        get { return PlayerPrefs.GetFloat("AudioSize", 1); }
        set { PlayerPrefs.SetFloat("AudioSize", value); }
    }

    public float MusicSize
    {
        get { return PlayerPrefs.GetFloat("MusicSize", 1); }
        set { PlayerPrefs.SetFloat("MusicSize", value); }
    }

    void Awake()
    {
        mSoundSource = gameObject.AddComponent<AudioSource>();
        mMusicSource = gameObject.AddComponent<AudioSource>();
        mMusicSource.loop = true;
    }

    public void Play(string name)
    {
        mSoundSource.PlayOneShot(Resources.Load<AudioClip>("Audio/" + name), AudioSize);
    }

    public void PlayBG(string name)
    {
        mMusicSource.clip = Resources.Load<AudioClip>("Audio/" + name);
        // The volume is set only here, so a MusicSize change reaches the music at the next PlayBG,
        // while Play reads AudioSize on every call.
        mMusicSource.volume = MusicSize;
        mMusicSource.Play();
    }

    public void StopBG()
    {
        mMusicSource.Stop();
    }
}
