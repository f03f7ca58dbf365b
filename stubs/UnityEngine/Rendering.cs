// Stands in for Unity's rendering types as plain state holders (renderers, sprites, materials, meshes, textures, fonts,
// gradients, Canvas, Camera with Camera.main): they keep what is set; nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0 }
    public enum ReflectionProbeUsage { Off = 0 }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        // Sorting layer ids are indices in the order the names were first seen.
        static readonly List<string> SortingLayers = new List<string> { "Default" };
        Material _material;

        public bool enabled { get; set; } = true;
        // Rule: a renderer is visible while it is enabled on an active object (no camera culling).
        public bool isVisible { get { return enabled && !_destroyed && gameObject != null && gameObject.activeInHierarchy; } }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        public int sortingLayerID
        {
            get
            {
                // Reading the id of a name not seen before adds that name as a new layer, whereas
                // Unity's sorting layers are only those defined in the project settings.
                if (!SortingLayers.Contains(sortingLayerName)) SortingLayers.Add(sortingLayerName);
                return SortingLayers.IndexOf(sortingLayerName);
            }
            set { sortingLayerName = value >= 0 && value < SortingLayers.Count ? SortingLayers[value] : "Default"; }
        }
        // A renderer always has a material: a blank one until one is set.
        public Material material { get { return _material ?? (_material = new Material()); } set { _material = value; } }
        /// <summary>
        /// material and sharedMaterial give the same object here, whereas in Unity reading material
        /// gives the renderer its own copy of the shared material.
        /// </summary>
        public Material sharedMaterial { get { return _material; } set { _material = value; } }
        public bool receiveShadows { get; set; } = true;
        public bool useLightProbes { get; set; } = true;
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; }
        public Rendering.ReflectionProbeUsage reflectionProbeUsage { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public sealed class ParticleSystemRenderer : Renderer { }
    public sealed class MeshRenderer : Renderer { }

    public sealed class MeshFilter : Component
    {
        Mesh _mesh;
        public Mesh mesh { get { return _mesh ?? (_mesh = new Mesh()); } set { _mesh = value; } }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; }
        public void RecalculateNormals() { }
        public void RecalculateBounds() { }
    }

    public sealed class Sprite : Object
    {
        Vector2 _size;
        internal Sprite() { }   // a blank placeholder (Resources)
        // For the host and tests: a sprite of this size in world units, pivot at its centre.
        public Sprite(string name, Vector2 size) { this.name = name; _size = size; }
        public Bounds bounds { get { return new Bounds(Vector3.zero, _size); } }
    }

    // A material has the properties that were set on it.
    public class Material : Object
    {
        readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture
        {
            get { return _properties.TryGetValue("_MainTex", out object t) ? t as Texture : null; }
            set { _properties["_MainTex"] = value; }
        }
        public bool HasProperty(string propertyName) { return _properties.ContainsKey(propertyName); }
        public void SetColor(string propertyName, Color color) { _properties[propertyName] = color; }
        public Color GetColor(string propertyName) { return _properties.TryGetValue(propertyName, out object c) && c is Color col ? col : Color.white; }
        public void SetTextureOffset(string propertyName, Vector2 offset) { _properties[propertyName + "_ST"] = offset; }
        public Vector2 GetTextureOffset(string propertyName) { return _properties.TryGetValue(propertyName + "_ST", out object o) ? (Vector2)o : Vector2.zero; }
    }

    public class Texture : Object { }

    public sealed class Texture2D : Texture
    {
        internal Texture2D() { }   // a blank placeholder (Resources)
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { }
        /// <summary>
        /// Copies nothing, whereas Unity reads pixels from the active render target into the
        /// texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        /// <summary>
        /// Always an empty array, whereas Unity returns the texture's pixels encoded as PNG bytes.
        /// </summary>
        public byte[] EncodeToPNG() { return new byte[0]; }
    }

    public class RuntimeAnimatorController : Object { }

    public sealed class Font : Object
    {
        public Material material { get; set; }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys { get; set; } = new GradientColorKey[0];
        public GradientAlphaKey[] alphaKeys { get; set; } = new GradientAlphaKey[0];
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public bool overrideSorting { get; set; }
        // No canvas above it.
        public bool isRootCanvas
        {
            get
            {
                for (Transform t = transform.parent; t != null; t = t.parent)
                    if (t.GetComponent<Canvas>() != null) return false;
                return true;
            }
        }
    }

    public sealed class Camera : Behaviour
    {
        float _aspect;

        public float orthographicSize { get; set; } = 5f;
        // The screen's aspect until one is set.
        public float aspect { get { return _aspect > 0f ? _aspect : (float)Screen.width / Screen.height; } set { _aspect = value; } }

        // The first enabled camera on an active scene object tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (GameObject g in Host.Scene)
                    if (g.InScene && g.activeInHierarchy && g.tag == "MainCamera")
                    {
                        Camera c = g.GetComponents<Camera>().FirstOrDefault(x => x.enabled);
                        if (c != null) return c;
                    }
                return null;
            }
        }
    }

    public static class StaticBatchingUtility
    {
        /// <summary>
        /// Combines nothing, whereas Unity merges the meshes under the root for static batching.
        /// </summary>
        public static void Combine(GameObject staticBatchRoot) { }
    }
}
