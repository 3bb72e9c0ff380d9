// Stand-in for the Unity engine, which is not rebuilt here: this file stands in for AudioSource,
// AudioClip and UnityEngine.Audio's AudioMixer. They keep their state; no sound is made.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A blank placeholder with a name and a length in seconds.</summary>
    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float time;

        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) { }

        /// <summary>Unless it loops, plays from time to the clip's length, then stops with time at 0.</summary>
        private void Update()
        {
            if (isPlaying && !loop && (time += Time.deltaTime) >= clip.length)
            {
                isPlaying = false;
                time = 0;
            }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_parameters = new Dictionary<string, float>();

        /// <summary>Sets an exposed parameter.</summary>
        public bool SetFloat(string name, float value)
        {
            m_parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => m_parameters.TryGetValue(name, out value);
    }
}
