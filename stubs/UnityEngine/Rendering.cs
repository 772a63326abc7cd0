// Stand-in for Unity's assets and renderers (UnityEngine): Sprite, Texture2D, Material, Shader, the renderers,
// Animator and ScriptableObject. They hold their state; nothing is drawn. EncodeToPNG gives a blank image.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ScriptableObject : Object { }

    public class Texture : Object
    {
        internal int w, h;
        public virtual int width { get => w; set => w = value; }
        public virtual int height { get => h; set => h = value; }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { w = width; h = height; }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        // A blank 1x1 PNG: there is no frame buffer to read.
        public byte[] EncodeToPNG() => Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, name = texture?.name ?? "" };
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        internal Material() { }
        /// <summary>
        /// The shader is ignored here, while Unity keeps it.
        /// </summary>
        public Material(Shader shader) { }
        public Material(Material source)
        {
            name = source?.name;
            if (source != null) foreach (var kv in source.floats) floats[kv.Key] = kv.Value;
        }
        public void SetFloat(string name, float value) => floats[name] = value;
        internal float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0f;
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, while Unity gives null when no shader has that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class Animator : Behaviour
    {
        internal string state;
        internal readonly List<string> triggers = new List<string>();
        public void Play(string stateName) => state = stateName;
        public void SetTrigger(string name) => triggers.Add(name);
    }
}
