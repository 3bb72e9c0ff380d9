// Stand-in for the Unity engine, which is not rebuilt here: this file stands in for what the game
// shows, which is never drawn: UnityEngine.UI's Text and Image, MeshRenderer and its Material,
// UnityEngine.Video's VideoPlayer and the post-processing package's PostProcessVolume.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();

        public void SetColor(string name, Color value) => m_colors[name] = value;
    }

    public class MeshRenderer : Component
    {
        private Material m_material;

        /// <summary>This renderer's own material.</summary>
        public Material material => m_material ??= new Material();
    }
}

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Image : Graphic { }
}

namespace UnityEngine.Video
{
    /// <summary>A blank placeholder with a length in seconds.</summary>
    public class VideoClip : Object
    {
        public double length;
    }

    public class VideoPlayer : Behaviour
    {
        public VideoClip clip;
        public bool playOnAwake;

        public double time { get; private set; }
        public bool isPlaying { get; private set; }

        private void OnEnable()
        {
            if (playOnAwake)
            {
                time = 0;
                isPlaying = true;
            }
        }

        /// <summary>Plays until the clip's length, then stops.</summary>
        private void Update()
        {
            if (isPlaying)
            {
                time += Time.deltaTime;
                isPlaying = time < clip.length;
            }
        }
    }
}

namespace UnityEngine.Rendering.PostProcessing
{
    public class PostProcessVolume : MonoBehaviour { }
}
