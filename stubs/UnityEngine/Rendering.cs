// Stand-in for the engine's renderer, audio, particles and animation: the calls are accepted and
// kept, nothing is drawn or heard. Animation clips (defined by the start program) play on game
// time and call their events by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
    public partial class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public partial class Material : Object
    {
        private readonly Dictionary<string, object> m_values = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source?.shader; color = source?.color ?? Color.white; }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public void SetFloat(string name, float value) { m_values[name] = value; }
        public float GetFloat(string name) { return m_values.TryGetValue(name, out object v) ? (float)v : 0f; }
        public void SetInt(string name, int value) { m_values[name] = value; }
        public void SetColor(string name, Color value) { m_values[name] = value; }
        public void SetTexture(string name, Texture value) { m_values[name] = value; }
        public void SetVector(string name, Vector4 value) { m_values[name] = value; }
    }

    public enum RenderTextureFormat { ARGB32, Default }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public partial class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { }
        public static RenderTexture active { get; set; }
        public bool autoGenerateMips { get; set; } = true;
        public FilterMode filterMode { get; set; }
        public bool Create() { return true; }
        public void DiscardContents() { }
        public void Release() { }
        public static RenderTexture GetTemporary(int width, int height, int depth = 0) { return new RenderTexture(width, height, depth); }
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public static partial class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public partial class Camera : Behaviour
    {
        public static Camera main { get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera") ?? FindObjectOfType<Camera>(); } }
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; }
        public Color backgroundColor { get; set; }
        public CameraClearFlags clearFlags { get; set; }
        public int cullingMask { get; set; } = -1;
        public float depth { get; set; }
        public void Render() { }
        /// <summary>
        /// These three return the point unchanged, whereas Unity projects it through the camera's
        /// view and projection.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 p) { return p; }
        public Vector3 ScreenToWorldPoint(Vector3 p) { return p; }
        public Vector3 WorldToViewportPoint(Vector3 p) { return p; }
    }

    public partial class CanvasRenderer : Component
    {
        private float m_alpha = 1f;
        public void SetAlpha(float alpha) { m_alpha = alpha; }
        public float GetAlpha() { return m_alpha; }
        public void SetColor(Color color) { }
        public void SetMaterial(Material material, Texture texture) { }
        public void SetVertices(List<UIVertex> vertices) { }
        public void SetVertices(UIVertex[] vertices, int size) { }
        public void SetMesh(Mesh mesh) { }
        public void Clear() { }
        public bool cull { get; set; }
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Color32 color;
        public Vector2 uv0;
        public Vector2 uv1;
        public Vector4 tangent;
        public static UIVertex simpleVert { get { return new UIVertex { color = new Color32(255, 255, 255, 255), normal = Vector3.back }; } }
    }

    public partial class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public int[] triangles { get; set; }
        public Color[] colors { get; set; }
        public Vector2[] uv { get; set; }
        public void Clear() { }
        public void RecalculateBounds() { }
    }

    public partial class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }
        public Material sharedMaterial { get { return material; } set { material = value; } }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public partial class MeshRenderer : Renderer { }
    public partial class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public partial class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public partial class ParticleSystemRenderer : Renderer { }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public partial class ParticleSystem : Component
    {
        public struct MainModule
        {
            internal ParticleSystem m_system;
            public MinMaxGradient startColor { get { return m_system.m_startColor; } set { m_system.m_startColor = value; } }
            public MinMaxCurve startSize { get { return m_system.m_startSize; } set { m_system.m_startSize = value; } }
            public float duration { get { return 1f; } }
            public bool loop { get; set; }
        }

        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        internal MinMaxGradient m_startColor = Color.white;
        internal MinMaxCurve m_startSize = 1f;

        public MainModule main { get { return new MainModule { m_system = this }; } }
        public bool isPlaying { get; private set; }
        public Color startColor { get { return m_startColor.color; } set { m_startColor = value; } }
        public float startSize { get { return m_startSize.constant; } set { m_startSize = value; } }
        public float startLifetime { get; set; } = 1f;
        public int particleCount { get; private set; }
        public void Play() { isPlaying = true; }
        public void Play(bool withChildren) { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Stop(bool withChildren) { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void Clear() { particleCount = 0; }
        /// <summary>
        /// The count only grows until Clear; in Unity particles expire and the count falls.
        /// </summary>
        public void Emit(int count) { particleCount += count; }
        public void Simulate(float t) { }
    }

    public partial class AudioClip : Object
    {
        public float length { get; set; } = 1f;
    }

    public partial class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop; Unity clears it when a non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public partial class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}
