// Stand-in for the game engine's API (UnityEngine): rendering (renderers, sprites, meshes, materials, textures, cameras, GUI.DrawTexture). Kept, not drawn; plain behaviour only.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Rendering types here only keep state and draw nothing: renderers, meshes, materials and
    /// textures store what is set on them, sprites build their quad from rect, pivot and
    /// pixelsPerUnit, and the camera maps screen points to world points orthographically.
    /// </summary>
    public enum SpriteDrawMode
    {
        Simple,
        Sliced,
        Tiled
    }

    public class Renderer : Component
    {
        [NonSerialized] private Material _Material;

        public bool enabled { get; set; } = true;

        // Each renderer has its own material, made on first read.
        public Material material { get { return _Material ?? (_Material = new Material()); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; } = Vector2.one;
        public SpriteDrawMode drawMode { get; set; }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] _Positions = new Vector3[0];

        public int positionCount
        {
            get { return _Positions.Length; }
            set { Array.Resize(ref _Positions, Math.Max(0, value)); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= 0 && index < _Positions.Length)
            {
                _Positions[index] = position;
            }
        }

        public Vector3 GetPosition(int index)
        {
            return index >= 0 && index < _Positions.Length ? _Positions[index] : Vector3.zero;
        }

        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, _Positions.Length);
            Array.Copy(_Positions, positions, n);
            return n;
        }

        public void SetPositions(Vector3[] positions)
        {
            Array.Copy(positions, _Positions, Math.Min(positions.Length, _Positions.Length));
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Vector2[] uv2 { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<string, Texture> _Textures = new Dictionary<string, Texture>();

        public void SetTexture(string name, Texture value)
        {
            _Textures[name] = value;
        }
    }

    public class MeshRenderer : Renderer
    {
        [NonSerialized] private MaterialPropertyBlock _Block;

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            _Block = new MaterialPropertyBlock();
            foreach (var pair in properties?._Textures ?? new Dictionary<string, Texture>())
            {
                _Block._Textures[pair.Key] = pair.Value;
            }
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Vector2> _Offsets = new Dictionary<string, Vector2>();

        public Vector2 GetTextureOffset(string name)
        {
            return _Offsets.TryGetValue(name, out var v) ? v : Vector2.zero;
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            _Offsets[name] = value;
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private readonly Color[] _Pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            _Pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && x < width && y >= 0 && y < height)
            {
                _Pixels[y * width + x] = color;
            }
        }

        // The screen is never drawn, so the pixels read are black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    SetPixel(destX + x, destY + y, Color.black);
                }
            }
        }

        /// <summary>
        /// Empty here, unlike Unity, where Apply uploads pixel changes to the GPU; in this stub
        /// SetPixel already writes straight into the array that EncodeToPNG reads.
        /// </summary>
        public void Apply()
        {
        }

        // A real PNG: 8-bit RGBA, rows top first (y = 0 is the bottom row), filter 0, zlib data.
        public byte[] EncodeToPNG()
        {
            var data = new MemoryStream();
            using (var z = new ZLibStream(data, CompressionLevel.Optimal, true))
            {
                var row = new byte[width * 4 + 1];
                for (int y = height - 1; y >= 0; y--)
                {
                    for (int x = 0; x < width; x++)
                    {
                        Color c = _Pixels[y * width + x];
                        row[1 + x * 4] = ToByte(c.r);
                        row[2 + x * 4] = ToByte(c.g);
                        row[3 + x * 4] = ToByte(c.b);
                        row[4 + x * 4] = ToByte(c.a);
                    }
                    z.Write(row, 0, row.Length);
                }
            }
            var header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8;
            header[9] = 6;
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            WriteChunk(png, "IHDR", header);
            WriteChunk(png, "IDAT", data.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static byte ToByte(float v)
        {
            return (byte)Math.Clamp((int)Math.Round(v * 255f), 0, 255);
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            var word = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(word, data.Length);
            s.Write(word);
            s.Write(body);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            BinaryPrimitives.WriteUInt32BigEndian(word, ~crc);
            s.Write(word);
        }
    }

    // A quad over rect: vertices in units around the pivot, corners top-left, top-right, bottom-left, bottom-right.
    public class Sprite : Object
    {
        private Sprite()
        {
        }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
        }

        private Vector2[] Corners(Func<float, float, Vector2> map)
        {
            return new[] { map(0f, rect.height), map(rect.width, rect.height), map(0f, 0f), map(rect.width, 0f) };
        }

        public Vector2[] vertices { get { return Corners((x, y) => new Vector2((x - pivot.x) / pixelsPerUnit, (y - pivot.y) / pixelsPerUnit)); } }

        public Vector2[] uv
        {
            get
            {
                float w = texture != null && texture.width > 0 ? texture.width : Math.Max(rect.width, 1f);
                float h = texture != null && texture.height > 0 ? texture.height : Math.Max(rect.height, 1f);
                return Corners((x, y) => new Vector2((rect.x + x) / w, (rect.y + y) / h));
            }
        }

        public ushort[] triangles { get { return new ushort[] { 0, 1, 2, 2, 1, 3 }; } }
    }

    // Orthographic only: the screen centre is the camera position, Screen.height spans 2 × orthographicSize.
    public class Camera : Behaviour
    {
        public float depth { get; set; }
        public float orthographicSize { get; set; } = 5f;

        public static Camera main
        {
            get { return Engine.Live<Camera>().FirstOrDefault(x => x.enabled && x.CompareTag("MainCamera")); }
        }

        private float UnitsPerPixel { get { return orthographicSize / (Screen.height / 2f); } }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            float k = UnitsPerPixel;
            return new Vector3(p.x + (position.x - Screen.width / 2f) * k, p.y + (position.y - Screen.height / 2f) * k, p.z + position.z);
        }
    }

    public static class GUI
    {
        /// <summary>
        /// Drawn is not part of Unity, and nothing reaches the screen: DrawTexture only records
        /// each rectangle and texture. BeginFrame clears the list, so it holds just the calls made
        /// since the last frame began.
        /// </summary>
        public static readonly List<(Rect rect, Texture texture)> Drawn = new List<(Rect rect, Texture texture)>();

        public static void DrawTexture(Rect position, Texture image)
        {
            Drawn.Add((position, image));
        }

        internal static void BeginFrame()
        {
            Drawn.Clear();
        }
    }
}
