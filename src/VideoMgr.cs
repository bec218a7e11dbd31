/*
 * Plays sound effects and one music track from Resources/Sound, switching each on or off by volume
 * and saving the choice in PlayerPrefs. A muted music source keeps playing silently, so switching
 * music back on resumes the current track.
 */
using UnityEngine;

// 声音管理：音效与背景音乐各一个 AudioSource，开关保存在 PlayerPrefs（与设置页同键）
public class VideoMgr : StuffObject<VideoMgr>
{
    public AudioSource m_se_source;
    public AudioSource m_music_source;

    private string curMusic;

    void Awake()
    {
        // Both sources are added in Awake, which StuffObject runs once mStuff is already set.
        m_se_source = gameObject.AddComponent<AudioSource>();
        m_music_source = gameObject.AddComponent<AudioSource>();
        m_se_source.volume = PlayerPrefs.GetString("seSetting", "on") == "on" ? 1f : 0f;
        m_music_source.volume = PlayerPrefs.GetString("musicSetting", "on") == "on" ? 1f : 0f;
    }

    public void PlaySE(string name)
    {
        AudioClip clip = Resources.Load<AudioClip>("Sound/" + name);
        if (clip != null)
        {
            m_se_source.PlayOneShot(clip);
        }
    }

    // 同一首正在播放时不重新开始
    public void PlayMusic(string name, bool loop = true)
    {
        // isPlaying stays true while muted, so a repeat request for the same track is skipped then
        // as well.
        if (name == curMusic && m_music_source.isPlaying)
        {
            return;
        }
        AudioClip clip = Resources.Load<AudioClip>("Sound/" + name);
        if (clip == null)
        {
            // A missing clip leaves the current track and curMusic as they were.
            return;
        }
        curMusic = name;
        m_music_source.clip = clip;
        m_music_source.loop = loop;
        m_music_source.Play();
    }

    public void StopMusic()
    {
        curMusic = null;
        m_music_source.Stop();
    }

    public void offSe()
    {
        m_se_source.volume = 0f;
        PlayerPrefs.SetString("seSetting", "off");
    }

    public void onSe()
    {
        m_se_source.volume = 1f;
        PlayerPrefs.SetString("seSetting", "on");
    }

    public void offMusic()
    {
        m_music_source.volume = 0f;
        PlayerPrefs.SetString("musicSetting", "off");
    }

    public void onMusic()
    {
        m_music_source.volume = 1f;
        PlayerPrefs.SetString("musicSetting", "on");
    }
}
