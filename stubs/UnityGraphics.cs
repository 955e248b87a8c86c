// Stand-in for the Unity engine's graphics types (textures, image decoding, shaders, materials,
// meshes and renderers), written from what the plug-in calls. Nothing is drawn: each keeps its
// data. Unity itself can't be had here; PNG decoding is handed to the StbImageSharp package.
using System;
using System.Collections.Generic;
using System.Linq;
using StbImageSharp;

namespace UnityEngine.Rendering {
    /// <summary>
    /// Graphics types that keep data instead of drawing. Textures hold their pixels in memory with
    /// row 0 at the bottom, and image loading flips StbImageSharp's top-first rows into that order.
    /// Materials keep property values in a dictionary, and HasProperty answers from the names the
    /// shader was registered with.
    /// </summary>
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine.UI {
    /// <summary>The base of on-screen UI graphics; TMP_Text derives from it.</summary>
    public class MaskableGraphic : MonoBehaviour { }
}

namespace UnityEngine {
    public enum TextureFormat { RGBA32 = 4 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public TextureWrapMode wrapMode;
        public FilterMode filterMode = FilterMode.Bilinear;
    }

    public sealed class Texture2D : Texture {
        Color[] pixels;
        static Texture2D white;
        public Texture2D(int width, int height) { Resize(width, height); }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        public static Texture2D whiteTexture {
            get { if (!white) { white = new Texture2D(4, 4) { name = "white" }; white.SetPixels(Enumerable.Repeat(Color.white, 16).ToArray()); } return white; }
        }
        internal void Resize(int w, int h) { width = w; height = h; pixels = new Color[w * h]; }
        /// <summary>Row 0 is the bottom of the image.</summary>
        public Color GetPixel(int x, int y) {
            x = wrapMode == TextureWrapMode.Clamp ? Math.Max(0, Math.Min(width - 1, x)) : ((x % width) + width) % width;
            y = wrapMode == TextureWrapMode.Clamp ? Math.Max(0, Math.Min(height - 1, y)) : ((y % height) + height) % height;
            return pixels[y * width + x];
        }
        /// <summary>Samples between the four nearest pixel centres; u and v run from 0 to 1.</summary>
        public Color GetPixelBilinear(float u, float v) {
            float x = u * width - .5f, y = v * height - .5f; int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y); float fx = x - x0, fy = y - y0;
            return GetPixel(x0, y0) * ((1 - fx) * (1 - fy)) + GetPixel(x0 + 1, y0) * (fx * (1 - fy)) + GetPixel(x0, y0 + 1) * ((1 - fx) * fy) + GetPixel(x0 + 1, y0 + 1) * (fx * fy);
        }
        public void SetPixels(Color[] colors) {
            if (colors.Length != pixels.Length) throw new ArgumentException("SetPixels needs width * height colours");
            pixels = (Color[])colors.Clone();
        }
        /// <summary>
        /// Apply does nothing here, while Unity uploads the pixels to the GPU.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
    }

    public static class ImageConversion {
        /// <summary>Decodes a PNG or JPEG into the texture, resizing it; false when the data can't be read.</summary>
        public static bool LoadImage(Texture2D tex, byte[] data) {
            ImageResult image;
            try { image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha); } catch (Exception) { return false; }
            tex.Resize(image.Width, image.Height);
            var colors = new Color[image.Width * image.Height];
            for (int y = 0; y < image.Height; y++) for (int x = 0; x < image.Width; x++) {
                int i = ((image.Height - 1 - y) * image.Width + x) * 4;
                colors[y * image.Width + x] = new Color(image.Data[i] / 255f, image.Data[i + 1] / 255f, image.Data[i + 2] / 255f, image.Data[i + 3] / 255f);
            }
            tex.SetPixels(colors);
            return true;
        }
    }

    public sealed class Shader : Object {
        static readonly Dictionary<string, Shader> loaded = new Dictionary<string, Shader>();
        internal readonly HashSet<string> properties;
        Shader(string name, IEnumerable<string> properties) { this.name = name; this.properties = new HashSet<string>(properties); }
        /// <summary>The host's side: makes a shader with these property names findable by name.</summary>
        public static Shader Register(string name, params string[] properties) => loaded[name] = new Shader(name, properties);
        public static Shader Find(string name) => loaded.TryGetValue(name, out var s) ? s : null;
    }

    public sealed class Material : Object {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        readonly HashSet<string> keywords = new HashSet<string>();
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) {
            shader = source.shader; name = source.name;
            values = new Dictionary<string, object>(source.values); keywords = new HashSet<string>(source.keywords);
        }
        public bool HasProperty(string property) => shader != null && shader.properties.Contains(property);
        public void SetFloat(string property, float value) => values[property] = value;
        public void SetColor(string property, Color value) => values[property] = value;
        public Color GetColor(string property) => values.TryGetValue(property, out var v) && v is Color c ? c : Color.white;
        public void SetTexture(string property, Texture value) => values[property] = value;
        public Texture GetTexture(string property) => values.TryGetValue(property, out var v) ? v as Texture : null;
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureScale = Vector2.one, mainTextureOffset = Vector2.zero;
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
    }

    public struct CombineInstance {
        public Mesh mesh;
        public Matrix4x4 transform;
    }

    public sealed class Mesh : Object {
        public Vector3[] vertices = new Vector3[0], normals = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        public Bounds bounds;
        public void RecalculateBounds() {
            if (vertices.Length == 0) { bounds = default; return; }
            Vector3 min = vertices.Aggregate(Vector3.Min), max = vertices.Aggregate(Vector3.Max);
            bounds = new Bounds((min + max) * .5f, max - min);
        }
        /// <summary>Each vertex gets the normalized sum of the normals of the triangles that use it.</summary>
        public void RecalculateNormals() {
            var n = new Vector3[vertices.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3) {
                int a = triangles[i], b = triangles[i + 1], c = triangles[i + 2];
                var face = Vector3.Cross(vertices[b] - vertices[a], vertices[c] - vertices[a]);
                n[a] += face; n[b] += face; n[c] += face;
            }
            normals = n.Select(v => v.normalized).ToArray();
        }
        /// <summary>Joins the meshes into this one, each moved by its matrix when useMatrices is set.</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true) {
            // Unlike Unity, mergeSubMeshes is ignored and normals are not joined, so the mesh
            // keeps whatever normals it had before; only vertices, uv and triangles are combined.
            var v = new List<Vector3>(); var u = new List<Vector2>(); var t = new List<int>();
            foreach (var c in combine) {
                int offset = v.Count;
                v.AddRange(useMatrices ? c.mesh.vertices.Select(p => c.transform.MultiplyPoint(p)) : c.mesh.vertices);
                u.AddRange(c.mesh.uv.Length == c.mesh.vertices.Length ? c.mesh.uv : new Vector2[c.mesh.vertices.Length]);
                t.AddRange(c.mesh.triangles.Select(i => i + offset));
            }
            vertices = v.ToArray(); uv = u.ToArray(); triangles = t.ToArray();
            RecalculateBounds();
        }
    }

    public sealed class MeshFilter : Component {
        public Mesh sharedMesh;
    }

    public class Renderer : Component {
        public Material[] sharedMaterials = new Material[0];
        public Material sharedMaterial { get => sharedMaterials.FirstOrDefault(); set => sharedMaterials = new[] { value }; }
        public bool receiveShadows = true;
        public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class Sprite : Object {
        public Bounds bounds;
    }

    public sealed class SpriteRenderer : Renderer {
        public Sprite sprite;
        public Color color = Color.white;
    }
}
