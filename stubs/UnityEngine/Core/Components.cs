// Stand-in for Unity's plain state-only components (audio, legacy Animation, SpriteRenderer), TextAnchor and attributes.
using System;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        private bool m_Playing;
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;

        public bool isPlaying { get { return m_Playing; } }
        /// <summary>
        /// Nothing is played, and isPlaying stays true until Stop, unlike Unity, where it turns
        /// false when a non-looping clip ends; PlayOneShot below also does nothing.
        /// </summary>
        public void Play() { m_Playing = clip != null; }
        public void Stop() { m_Playing = false; }
        public void PlayOneShot(AudioClip clip) { }
    }

    // 旧版动画：只记播放状态和片段名
    // 带片段的动画启用时自动播放，随帧走时间，每到片段末尾调一次动画事件
    public class Animation : MonoBehaviour
    {
        private string m_Playing;
        private float m_Time;
        public AnimationClip clip;

        void OnEnable() { if (clip != null) Play(); }

        void Update()
        {
            if (clip == null || clip.m_Length <= 0 || m_Playing != clip.name || (m_Time += Time.deltaTime) < clip.m_Length) return;
            m_Time -= clip.m_Length;
            if (clip.m_Event != null)
                foreach (var c in gameObject.GetComponents<MonoBehaviour>()) c.GetType().GetMethod(clip.m_Event)?.Invoke(c, null);
        }

        public bool Play()
        {
            m_Time = 0;
            m_Playing = clip != null ? clip.name : "";
            return true;
        }

        public bool Play(string animation)
        {
            m_Playing = animation;
            return true;
        }

        public void Stop(string name) { if (m_Playing == name) m_Playing = null; }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public enum TextAnchor { UpperLeft, MiddleCenter }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public abstract class PropertyAttribute : Attribute { }
}
