// A plain stand-in for the Unity engine: data-only components, assets, attributes and enums. There is
// no renderer, no sound device and no particles here; these only hold what the game sets.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour { }
    public class RectTransform : Component { }
    public class Texture : Object { }
    public class Sprite : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Material() { }
        public Material(Material source)
        {
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
        }
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float f) ? f : 0;
        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out Color c) ? c : default;
    }

    /// <summary>Each renderer holds its own copies of its materials, as Unity's .material gives.</summary>
    public class MeshRenderer : Component
    {
        public Material[] materials = { new Material() };
        public Material material { get => materials[0]; set => materials[0] = value; }
        internal override void Cloned() => materials = materials.Select(m => new Material(m)).ToArray();
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Play only sets the flag, which stays true until Stop, unlike Unity, where isPlaying
        /// turns false when the clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// There is no Stop and the flag never turns false, unlike Unity, where a non-looping
        /// system stops playing after its duration.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public enum KeyCode { Escape, F2 }
    public enum RuntimePlatform { WindowsPlayer, Android }
    public enum TouchPhase { Began, Ended }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }
}
