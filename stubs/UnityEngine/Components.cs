// Stand-in for the Unity 4 engine (UnityEngine): the built-in components and assets the game's
// scripts use. They keep and report their state (enabled, material, clip, text, playing ...);
// nothing is rendered and no sound is played.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width = 64, height = 64;
        public FilterMode filterMode;
        public TextureWrapMode wrapMode;
    }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum TextureFormat { Alpha8, ARGB4444, RGB24, RGBA32, ARGB32 }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D() : this(64, 64) { }
        public Texture2D(int width, int height, TextureFormat format = TextureFormat.ARGB32, bool mipmap = false)
        {
            this.width = width; this.height = height;
            pixels = new Color[width * height];
        }
        /// <summary>
        /// Out-of-range coordinates are clamped whatever wrapMode is, whereas Unity repeats them
        /// when wrapMode is Repeat.
        /// </summary>
        public Color GetPixel(int x, int y) { return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public void SetPixel(int x, int y, Color c) { pixels[(y % height + height) % height * width + (x % width + width) % width] = c; }
        public Color[] GetPixels() { return (Color[])pixels.Clone(); }
        public Color[] GetPixels(int x, int y, int w, int h)
        {
            var r = new Color[w * h];
            for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) r[j * w + i] = GetPixel(x + i, y + j);
            return r;
        }
        public void SetPixels(Color[] c) { pixels = (Color[])c.Clone(); }
        public void SetPixels(int x, int y, int w, int h, Color[] c)
        {
            for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) pixels[(y + j) * width + x + i] = c[j * w + i];
        }
        public void Resize(int w, int h) { width = w; height = h; pixels = new Color[w * h]; }
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
        /// <summary>
        /// Every texture goes in one row, with padding after each, and maximumAtlasSize is ignored,
        /// so the atlas can exceed it; Unity packs within that size.
        /// </summary>
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize = 2048)
        {
            int w = 0, h = 0;
            foreach (var t in textures) { w += t.width + padding; h = Math.Max(h, t.height); }
            Resize(Math.Max(1, w), Math.Max(1, h));
            var rects = new Rect[textures.Length];
            int x = 0;
            for (int i = 0; i < textures.Length; i++)
            {
                SetPixels(x, 0, textures[i].width, textures[i].height, textures[i].GetPixels());
                rects[i] = new Rect((float)x / width, 0f, (float)textures[i].width / width, (float)textures[i].height / height);
                x += textures[i].width + padding;
            }
            return rects;
        }
    }
    public class RenderTexture : Texture { }

    public class Shader : Object
    {
        /// <summary>
        /// Always gives a new shader with that name, unlike Unity, which returns null for a name it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader;
        public Material() { }
        public Material(Material source) { name = source.name; shader = source.shader; props = new Dictionary<string, object>(source.props); }
        public Material(Shader shader) { this.shader = shader; }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return Get("_MainTex_Scale", Vector2.one); } set { props["_MainTex_Scale"] = value; } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        T Get<T>(string k, T d) { object v; return props.TryGetValue(k, out v) ? (T)v : d; }
        public void SetTexture(string n, Texture t) { props[n] = t; }
        public Texture GetTexture(string n) { return Get<Texture>(n, null); }
        public void SetTextureOffset(string n, Vector2 o) { props[n + "_Offset"] = o; }
        public Vector2 GetTextureOffset(string n) { return Get(n + "_Offset", Vector2.zero); }
        public void SetTextureScale(string n, Vector2 s) { props[n + "_Scale"] = s; }
        public Vector2 GetTextureScale(string n) { return Get(n + "_Scale", Vector2.one); }
        public void SetColor(string n, Color c) { props[n] = c; }
        public Color GetColor(string n) { return Get(n, Color.white); }
        public void SetFloat(string n, float f) { props[n] = f; }
        public float GetFloat(string n) { return Get(n, 0f); }
        /// <summary>
        /// True only for properties set on this material or copied from its source, whereas Unity
        /// answers from the shader's properties. Unset colours read as white and unset floats as 0.
        /// </summary>
        public bool HasProperty(string n) { return props.ContainsKey(n); }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0], uv2 = new Vector2[0];
        public Vector2[] uv1 { get { return uv2; } set { uv2 = value; } }
        public Color[] colors = new Color[0];
        public int[] triangles = new int[0];
        List<int[]> subMeshes = new List<int[]>();
        public int vertexCount { get { return vertices.Length; } }
        public int subMeshCount
        {
            get { return Math.Max(1, subMeshes.Count); }
            set { while (subMeshes.Count < value) subMeshes.Add(new int[0]); }
        }
        public int[] GetTriangles(int submesh) { return subMeshes.Count == 0 && submesh == 0 ? triangles : subMeshes[submesh]; }
        public void SetTriangles(int[] tris, int submesh)
        {
            subMeshCount = submesh + 1;
            subMeshes[submesh] = tris;
            triangles = subMeshes.SelectMany(t => t).ToArray();
        }
        public void Clear() { vertices = normals = new Vector3[0]; uv = uv2 = new Vector2[0]; triangles = new int[0]; subMeshes.Clear(); }
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
        public void Optimize() { }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        bool instanced;
        /// <summary>As in Unity, reading mesh gives this filter its own copy of the shared mesh.</summary>
        public Mesh mesh
        {
            get { if (!instanced && sharedMesh != null) { sharedMesh = (Mesh)Instantiate(sharedMesh); instanced = true; } return sharedMesh; }
            set { sharedMesh = value; instanced = true; }
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true, castShadows, receiveShadows;
        public Material[] sharedMaterials = new Material[0];
        bool instanced;
        public Material sharedMaterial
        {
            get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
            set { sharedMaterials = new[] { value }; instanced = false; }
        }
        public Material material
        {
            get
            {
                if (!instanced && sharedMaterial != null) { sharedMaterials[0] = new Material(sharedMaterial); instanced = true; }
                return sharedMaterial;
            }
            set { sharedMaterials = new[] { value }; instanced = true; }
        }
        /// <summary>
        /// Gives the shared array itself with no per-renderer copies, unlike Unity, whose materials
        /// getter instantiates them.
        /// </summary>
        public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }
        /// <summary>
        /// Follows enabled alone, whereas Unity reports whether any camera currently sees the
        /// renderer.
        /// </summary>
        public bool isVisible { get { return enabled; } }
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { public float time = 5f, startWidth = 1f, endWidth; }
    public class LineRenderer : Renderer { }
    public class Sprite : Object { }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class AudioClip : Object
    {
        public float length = 1f;
    }
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, time;
        public bool loop, mute, playOnAwake = true;
        public bool isPlaying;
        /// <summary>Every clip this source played, one-shots included.</summary>
        public readonly List<AudioClip> Played = new List<AudioClip>();
        /// <summary>
        /// isPlaying stays true until Stop or Pause, since no time passes here; in Unity it turns
        /// false when a non-looping clip ends.
        /// </summary>
        public void Play() { isPlaying = true; Played.Add(clip); }
        public void Play(ulong delay) { Play(); }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void PlayOneShot(AudioClip c, float volumeScale = 1f) { Played.Add(c); }
    }
    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }

    public class Font : Object { public Material material; }
    public enum TextAlignment { Left, Center, Right }
    public class TextMesh : Component
    {
        public string text = "";
        public Font font;
        public Color color = Color.white;
        public int fontSize;
        public float characterSize = 1f;
        public TextAnchor anchor;
        public TextAlignment alignment;
    }

    public class GUIElement : Behaviour
    {
        public bool HitTest(Vector3 screenPosition)
        {
            Rect r = GetScreenRect();
            return r.Contains(new Vector2(screenPosition.x, screenPosition.y));
        }
        /// <summary>
        /// The rect has zero size here and GUIText does not override it, unlike Unity, where a
        /// GUIText's rect covers its text.
        /// </summary>
        public virtual Rect GetScreenRect(Camera camera = null)
        {
            Vector3 p = transform.position;
            return new Rect(p.x * Screen.width, p.y * Screen.height, 0, 0);
        }
    }
    public class GUITexture : GUIElement
    {
        public Texture texture;
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Rect pixelInset;
        public override Rect GetScreenRect(Camera camera = null)
        {
            Vector3 p = transform.position;
            // Uses pixelInset only, while Unity also adds the transform's scale times the screen
            // size.
            return new Rect(p.x * Screen.width + pixelInset.x, p.y * Screen.height + pixelInset.y, pixelInset.width, pixelInset.height);
        }
    }
    public class GUIText : GUIElement
    {
        public string text = "";
        public Font font;
        public Material material;
        public int fontSize;
        public Color color = Color.white;
        public Vector2 pixelOffset;
        public TextAnchor anchor;
    }

    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
    public class AnimationClip : Object
    {
        public float length = 1f;
        public WrapMode wrapMode;
    }
    public class AnimationState
    {
        public string name;
        public float speed = 1f, time, length = 1f;
        public WrapMode wrapMode;
        public bool enabled;
        public AnimationClip clip;
    }
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public WrapMode wrapMode;
        public bool playAutomatically = true;
        public AnimationClip[] clips = new AnimationClip[0];
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        /// <summary>The clip names played, in order.</summary>
        public readonly List<string> PlayedNames = new List<string>();
        string playing;
        public bool isPlaying { get { return playing != null; } }
        public bool IsPlaying(string n) { return playing == n; }
        public AnimationState this[string n]
        {
            get
            {
                AnimationState s;
                if (!states.TryGetValue(n, out s)) states[n] = s = new AnimationState { name = n, clip = GetClip(n) };
                return s;
            }
        }
        public AnimationClip GetClip(string n) { return clips.FirstOrDefault(c => c != null && c.name == n) ?? (clip != null && clip.name == n ? clip : null); }
        public void AddClip(AnimationClip c, string n) { c.name = n; clips = clips.Concat(new[] { c }).ToArray(); }
        public bool Play() { return Play(clip != null ? clip.name : ""); }
        /// <summary>
        /// Always returns true and records the name even when no clip has that name; Unity returns
        /// false then. The clip stays playing until Stop, since no time passes.
        /// </summary>
        public bool Play(string n, PlayMode mode = PlayMode.StopSameLayer) { playing = n; PlayedNames.Add(n); return true; }
        public bool Play(PlayMode mode) { return Play(); }
        public AnimationState PlayQueued(string n, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer) { PlayedNames.Add(n); return this[n]; }
        public void CrossFade(string n, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) { Play(n); }
        public void Stop() { playing = null; }
        public void Stop(string n) { if (playing == n) playing = null; }
        public void Sample() { }
    }

    public class ParticleSystem : Component
    {
        public float startDelay, startRotation, startSize = 1f, startSpeed = 5f, gravityModifier, startLifetime = 5f, duration = 5f, emissionRate = 10f, playbackSpeed = 1f;
        public bool loop = true, playOnAwake = true, enableEmission = true;
        public Color startColor = Color.white;
        bool playing;
        public bool isPlaying { get { return playing; } }
        public bool isStopped { get { return !playing; } }
        /// <summary>
        /// A fixed 1 while playing and 0 otherwise; Emit and Clear below do not change it.
        /// </summary>
        public int particleCount { get { return playing ? 1 : 0; } }
        public void Play(bool withChildren = true) { playing = true; }
        public void Stop(bool withChildren = true) { playing = false; }
        public void Pause(bool withChildren = true) { playing = false; }
        public void Clear(bool withChildren = true) { }
        public void Emit(int count) { }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f, range = 10f;
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, depth, orthographicSize = 5f, aspect = 0f;
        public bool orthographic;
        public int cullingMask = -1;
        public Color backgroundColor = Color.black;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public RenderTexture targetTexture;
        public Rect rect = new Rect(0, 0, 1, 1);

        public static Camera main
        {
            get { return (Camera)Host.SceneComponents(typeof(Camera)).FirstOrDefault(c => ((Camera)c).enabled && c.tag == "MainCamera"); }
        }
        public static Camera current { get { return main; } }
        public static Camera[] allCameras { get { return Host.SceneComponents(typeof(Camera)).Cast<Camera>().Where(c => c.enabled).ToArray(); } }
        float Aspect { get { return aspect > 0 ? aspect : (float)Screen.width / Screen.height; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        /// <summary>
        /// Maps over the whole screen and ignores rect, whereas Unity uses the camera's pixel rect.
        /// The perspective ray starts at the camera position rather than on the near plane.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 p)
        {
            float nx = p.x / Screen.width * 2f - 1f, ny = p.y / Screen.height * 2f - 1f;
            if (orthographic)
                return new Ray(transform.position + transform.rotation * new Vector3(nx * orthographicSize * Aspect, ny * orthographicSize, 0f), transform.forward);
            float t = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Ray(transform.position, transform.rotation * new Vector3(nx * t * Aspect, ny * t, 1f));
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            if (orthographic)
                return new Vector3((l.x / (orthographicSize * Aspect) + 1f) * 0.5f * Screen.width, (l.y / orthographicSize + 1f) * 0.5f * Screen.height, l.z);
            float t = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float z = Mathf.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
            return new Vector3((l.x / (z * t * Aspect) + 1f) * 0.5f * Screen.width, (l.y / (z * t) + 1f) * 0.5f * Screen.height, l.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Ray r = ScreenPointToRay(p);
            return orthographic ? r.origin + r.direction * p.z : r.origin + r.direction * (p.z / Vector3.Dot(r.direction, transform.forward));
        }
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 s = WorldToScreenPoint(w);
            return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        }
        public void Render() { }
        /// <summary>Before each enabled camera culls, its scripts get OnPreCull.</summary>
        internal static void PreCull()
        {
            foreach (var cam in allCameras)
                foreach (var mb in cam.GetComponents<MonoBehaviour>()) if (mb.enabled) Host.Send(mb, "OnPreCull");
        }
    }

    public class GUILayer : Behaviour { }
    public class Skybox : Behaviour { public Material material; }
}
