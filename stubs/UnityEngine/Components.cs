// Stand-in for the Unity engine: Camera, renderers, materials, textures, light, colliders, audio (inert, keeping what is written).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        // the enabled camera tagged MainCamera on an active scene object
        public static Camera main => EngineHost.SceneObjects.Where(g => g.activeInHierarchy && g.tag == "MainCamera")
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
        public static Camera current => main;

        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public float fieldOfView { get; set; } = 60;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public Color backgroundColor { get; set; }
        public Matrix4x4 projectionMatrix { get; set; } = Matrix4x4.identity;
        public int pixelWidth => (int)(rect.width * Screen.width);
        public int pixelHeight => (int)(rect.height * Screen.height);
        public float aspect => pixelHeight == 0 ? 1 : (float)pixelWidth / pixelHeight;

        // half extents of the view at distance z
        Vector2 Half(float z)
        {
            float h = orthographic ? orthographicSize : z * MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            return new Vector2(h * aspect, h);
        }
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            var h = Half(l.z);
            float sx = h.x == 0 ? 0 : l.x / h.x, sy = h.y == 0 ? 0 : l.y / h.y;
            return new Vector3(rect.x * Screen.width + (sx * 0.5f + 0.5f) * pixelWidth, rect.y * Screen.height + (sy * 0.5f + 0.5f) * pixelHeight, l.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            var h = Half(s.z);
            float sx = ((s.x - rect.x * Screen.width) / pixelWidth - 0.5f) * 2, sy = ((s.y - rect.y * Screen.height) / pixelHeight - 0.5f) * 2;
            return transform.position + transform.rotation * new Vector3(sx * h.x, sy * h.y, s.z);
        }
        public Ray ScreenPointToRay(Vector3 s)
        {
            var far = ScreenToWorldPoint(new Vector3(s.x, s.y, 1));
            var origin = orthographic ? ScreenToWorldPoint(new Vector3(s.x, s.y, 0)) : transform.position;
            return new Ray(origin, far - origin);
        }
    }

    public class Renderer : Component
    {
        Material[] _materials = { new Material() };
        public bool enabled { get; set; } = true;
        public Material material { get => _materials.Length > 0 ? _materials[0] : null; set => _materials = new[] { value }; }
        /// <summary>
        /// Both getters return the same array entry here, while Unity's material getter gives the
        /// renderer its own copy on first use.
        /// </summary>
        public Material sharedMaterial { get => material; set => material = value; }
        public Material[] materials { get => (Material[])_materials.Clone(); set => _materials = value; } // a copy, as Unity gives
        public Material[] sharedMaterials { get => _materials; set => _materials = value; }
        /// <summary>
        /// This is true whenever the renderer is enabled and its object is active, while in Unity
        /// it is true only while some camera renders the object.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] _positions = new Vector3[2];
        public float startWidth { get; set; } = 1;
        public float endWidth { get; set; } = 1;
        public float widthMultiplier { get; set; } = 1;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public bool useWorldSpace { get; set; } = true;
        public int positionCount { get => _positions.Length; set => Array.Resize(ref _positions, value); }
        public void SetPosition(int index, Vector3 position) => _positions[index] = position;
        public Vector3 GetPosition(int index) => _positions[index];
        public void SetPositions(Vector3[] positions) => _positions = (Vector3[])positions.Clone();
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader here, while Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> _properties = new Dictionary<string, object>();
        internal Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader; color = source.color; mainTexture = source.mainTexture; name = source.name;
            foreach (var p in source._properties) _properties[p.Key] = p.Value;
        }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        /// <summary>
        /// This is true only for names set through a Set call here, while Unity answers from the
        /// shader's properties.
        /// </summary>
        public bool HasProperty(string name) => _properties.ContainsKey(name);
        public void SetColor(string name, Color value) { _properties[name] = value; if (name == "_Color") color = value; }
        public Color GetColor(string name) => name == "_Color" ? color : _properties.TryGetValue(name, out var v) ? (Color)v : default;
        public void SetFloat(string name, float value) => _properties[name] = value;
        public float GetFloat(string name) => _properties.TryGetValue(name, out var v) ? (float)v : 0;
        public void SetInt(string name, int value) => _properties[name] = value;
        public int GetInt(string name) => _properties.TryGetValue(name, out var v) ? (int)v : 0;
        public void SetTexture(string name, Texture value) => _properties[name] = value;
        public Texture GetTexture(string name) => _properties.TryGetValue(name, out var v) ? (Texture)v : null;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] _pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; _pixels = new Color[width * height]; }
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) _pixels[y * width + x] = color; }
        /// <summary>
        /// Outside coordinates give default here, while Unity clamps or repeats them according to
        /// the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => x >= 0 && y >= 0 && x < width && y < height ? _pixels[y * width + x] : default;
        public void Apply() { }
    }

    public class RenderTexture : Texture { }

    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
        public Rect rect { get; set; }
        /// <summary>
        /// The pivot is dropped here, while Unity keeps it on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public enum LightType { Spot, Directional, Point, Area }

    public class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1;
        public float range { get; set; } = 10;
        public LightType type { get; set; } = LightType.Point;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        /// <summary>
        /// This looks only on the collider's own object, while Unity also finds a Rigidbody on a
        /// parent.
        /// </summary>
        public Rigidbody attachedRigidbody => GetComponent<Rigidbody>();
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
    }

    public class MeshCollider : Collider { }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1;
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency,
                               length = frequency > 0 ? (float)lengthSamples / frequency : 0 };
    }

    // inert; every clip started (Play, PlayOneShot) is appended to AudioSource.played (cleared by EngineHost.Reset)
    public class AudioSource : Behaviour
    {
        public static readonly List<AudioClip> played = new List<AudioClip>();
        [NonSerialized] bool _playing;
        [NonSerialized] float _end;
        [NonSerialized] int _frame;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        /// <summary>
        /// Playback never moves this value here, while in Unity it reports the current play
        /// position.
        /// </summary>
        public float time { get; set; }
        // playing until Stop, or (without loop) until the clip's length has passed
        public bool isPlaying => _playing && (loop || Time.frameCount == _frame || Time.time < _end);
        public void Play()
        {
            _playing = true; _frame = Time.frameCount; _end = Time.time + (clip ? clip.length : 0);
            played.Add(clip);
        }
        public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f) => played.Add(oneShot);
        public void Stop() => _playing = false;
        public void Pause() => _playing = false;
        public void UnPause() => _playing = true;
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1;
        public static bool pause { get; set; }
    }
}
