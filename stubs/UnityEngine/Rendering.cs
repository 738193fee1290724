// Stand-in for the Unity engine's rendering and media objects. Nothing is drawn: each keeps the values the game sets
// and reads (colours, sprites, material properties). A missing asset is a blank placeholder of its type.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Depth = 3 }

    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>() ?? Object.FindObjectOfType<Camera>();
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        /// <summary>
        /// Fixed at 5 with no setter here; Unity lets a camera's orthographic size be set.
        /// </summary>
        public float orthographicSize { get; } = 5;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public float aspect => (float)Screen.width / Screen.height;
        // No projection is modelled: screen and world points map one to one, with the camera's depth in z.
        public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3(p.x, p.y, p.z);
        public Vector3 WorldToScreenPoint(Vector3 p) => new Vector3(p.x, p.y, p.z);
    }

    public class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>
        /// Reading gives the same stored material each time, whereas Unity's Renderer.material
        /// makes an instance of the shared material for this renderer on first access.
        /// </summary>
        public Material material { get; set; } = new Material((Shader)null);
        /// <summary>
        /// A box at the transform's position with the lossy scale as its size, whatever is drawn;
        /// Unity takes the bounds from the actual mesh or sprite.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; } = Vector2.one;
    }

    public class MeshRenderer : Renderer { }
    public class MeshFilter : Component { public Mesh mesh { get; set; } = new Mesh(); }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Color[] colors { get; set; } = new Color[0];
        public int[] triangles { get; set; } = new int[0];
    }

    public class TrailRenderer : Renderer
    {
        public float widthMultiplier { get; set; } = 1;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        /// <summary>
        /// Each read gives a fresh module, so values set on it are kept nowhere; Unity's module
        /// setters write straight through to the particle system.
        /// </summary>
        public EmissionModule emission => new EmissionModule();
        public MainModule main => new MainModule();
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float c) { constant = c; }
            public static implicit operator MinMaxCurve(float c) => new MinMaxCurve(c);
        }
        public class EmissionModule { public MinMaxCurve rateOverTime { get; set; } }
        public class MainModule
        {
            public float simulationSpeed { get; set; } = 1;
        }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, while Unity returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetFloat(string name, float value) => props[name] = value;
        public float GetFloat(string name) => props.TryGetValue(name, out object v) && v is float f ? f : 0;
        public void SetColor(string name, Color value) => props[name] = value;
        public Color GetColor(string name) => props.TryGetValue(name, out object v) && v is Color c ? c : Color.white;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public bool LoadImage(byte[] data)
        {
            // A PNG's header holds its size; pixels are not decoded.
            if (data == null || data.Length < 24 || data[1] != 'P') return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
        public byte[] EncodeToPNG() => BlankPng.Encode(Math.Max(1, width), Math.Max(1, height));
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, name = texture?.name };
    }

    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename)
        {
            string path = Path.IsPathRooted(filename) ? filename : Path.Combine(Application.persistentDataPath, filename);
            // Writes a blank picture at a tenth of the screen size, while Unity captures the
            // rendered frame at screen resolution.
            File.WriteAllBytes(path, BlankPng.Encode(Screen.width / 10, Screen.height / 10));
        }
    }

    /// <summary>Writes a blank (white) PNG of the given size: the picture a stand-in texture or screenshot gives.</summary>
    static class BlankPng
    {
        internal static byte[] Encode(int w, int h)
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
                for (int y = 0; y < h; y++) { z.WriteByte(0); for (int x = 0; x < w * 3; x++) z.WriteByte(255); }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", new byte[] { (byte)(w >> 24), (byte)(w >> 16), (byte)(w >> 8), (byte)w, (byte)(h >> 24), (byte)(h >> 16), (byte)(h >> 8), (byte)h, 8, 2, 0, 0, 0 });
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] head = System.Text.Encoding.ASCII.GetBytes(type);
            WriteInt(s, data.Length); s.Write(head); s.Write(data);
            uint crc = 0xffffffff;
            foreach (byte b in Concat(head, data))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
            }
            WriteInt(s, (int)~crc);
        }
        static IEnumerable<byte> Concat(byte[] a, byte[] b) { foreach (byte x in a) yield return x; foreach (byte x in b) yield return x; }
        static void WriteInt(Stream s, int v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
    }
}

namespace UnityEngine.StandIn
{
    /// <summary>Blank placeholders for missing art: a sprite, texture, material, clip or prefab with nothing in it.</summary>
    public static class Placeholder
    {
        public static Object Make(Type type, string name)
        {
            // A blank prefab has a RectTransform, which serves both UI and scene objects.
            if (type == typeof(GameObject)) return Engine.Prefab(new GameObject(name, typeof(RectTransform)));
            if (typeof(Component).IsAssignableFrom(type))
                return Engine.Prefab(new GameObject(name, type)).GetComponent(type);
            if (type == typeof(Sprite)) return Sprite.Create(new Texture2D(1, 1) { name = name }, new Rect(0, 0, 1, 1), Vector2.zero);
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(1, 1) { name = name };
            if (type == typeof(Material)) return new Material((Shader)null) { name = name };
            if (type == typeof(AudioClip)) return AudioClip.Silent(name);
            if (type == typeof(Shader)) return Shader.Find(name);
            return null;
        }
    }
}
