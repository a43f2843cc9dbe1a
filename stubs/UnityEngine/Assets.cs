// Stand-ins for Unity's assets and renderers: art is a blank placeholder that keeps a name and a size; text
// assets hold the file's text; a collider and a camera keep what the game sets on them.
using System;
using System.Text;

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 1;
        public virtual int height { get; set; } = 1;
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
        /// <summary>Keeps the picture's bytes; the stand-in does not decode them.</summary>
        public bool LoadImage(byte[] data) { bytes = data; return data != null && data.Length > 0; }
        internal byte[] bytes;
        /// <summary>
        /// Gives back the bytes LoadImage kept, not a PNG encoded from the pixels as in Unity.
        /// </summary>
        public byte[] EncodeToPNG() => bytes ?? new byte[0];
        /// <summary>
        /// SetPixel stores nothing and GetPixel always gives clear; Unity keeps and returns the
        /// texture's real colours.
        /// </summary>
        public void SetPixel(int x, int y, Color c) { }
        public Color GetPixel(int x, int y) => Color.clear;
        public void Apply() { }
        public static Texture2D whiteTexture => new Texture2D(4, 4) { name = "white" };
        public static Texture2D blackTexture => new Texture2D(4, 4) { name = "black" };
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
        public Rect rect { get; set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, name = texture?.name ?? "" };
    }

    public class Font : Object
    {
        public Material material { get; set; }
        public bool dynamic => true;
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always gives a new shader of that name; Unity gives null for a name it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source?.shader; color = source?.color ?? Color.white; mainTexture = source?.mainTexture; }
        /// <summary>
        /// Sets color whatever the property name; Unity sets only the named property.
        /// </summary>
        public void SetColor(string property, Color c) { color = c; }
        public void SetFloat(string property, float v) { }
        public void SetTexture(string property, Texture t) { mainTexture = t; }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] data) { this.data = data; }
        public string text => Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
        public byte[] bytes => data;
        public override string ToString() => text;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Bounds bounds { get; set; }
        /// <summary>
        /// Leaves uv and colors as they were; Unity's Clear empties them too.
        /// </summary>
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; }
        public void RecalculateBounds() { }
        /// <summary>One mesh of all the given ones, each moved by its matrix.</summary>
        public void CombineMeshes(CombineInstance[] combine)
        {
            var verts = new System.Collections.Generic.List<Vector3>(); var tris = new System.Collections.Generic.List<int>();
            foreach (CombineInstance c in combine)
            {
                if (c.mesh == null) continue;
                foreach (int t in c.mesh.triangles) tris.Add(t + verts.Count);
                foreach (Vector3 v in c.mesh.vertices) verts.Add(c.transform.MultiplyPoint3x4(v));
            }
            vertices = verts.ToArray(); triangles = tris.ToArray();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    /// <summary>A position, rotation and scale as one transform (what Transform.localToWorldMatrix gives).</summary>
    public struct Matrix4x4
    {
        Vector3 t; Quaternion r; Vector3 s;
        public static Matrix4x4 TRS(Vector3 pos, Quaternion rot, Vector3 scale) => new Matrix4x4 { t = pos, r = rot, s = scale };
        public static Matrix4x4 identity => TRS(Vector3.zero, Quaternion.identity, Vector3.one);
        public Vector3 MultiplyPoint3x4(Vector3 p) => t + r * Vector3.Scale(s, p);
        public Vector3 MultiplyPoint(Vector3 p) => MultiplyPoint3x4(p);
    }

    public class AudioClip : Object
    {
        public float length => 0f;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }
        public Material sharedMaterial { get => material; set => material = value; }
        public Material[] sharedMaterials { get; set; } = new Material[0];
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        /// <summary>The art's size: a prefab's (the table's "width=", "height="), or that of the art a component of
        /// the object draws (a uniSWF clip), up and right of the object's position.</summary>
        float width, height;
        public Bounds bounds
        {
            get
            {
                Vector3 size = gameObject.GetComponent<IDrawnArt>()?.size ?? new Vector3(width, height, 0f);
                return new Bounds(transform.position + size / 2, size);
            }
        }
    }
    /// <summary>A component that draws art through the object's renderer (a uniSWF clip): the size of that art.</summary>
    internal interface IDrawnArt { Vector3 size { get; } }
    public class MeshRenderer : Renderer { }
    public class MeshFilter : Component { public Mesh mesh { get; set; } public Mesh sharedMesh { get => mesh; set => mesh = value; } }

    /// <summary>Plays nothing (sounds are blank placeholders); keeps what is set on it.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }
        public float time { get; set; }
        /// <summary>
        /// With a clip, isPlaying stays true until Stop or Pause; Unity clears it when a clip that
        /// does not loop ends.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
    }
    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}

namespace UnityEngine
{
    /// <summary>Mecanim's animator: no animation is played; it keeps the triggers and the state asked for.</summary>
    public class Animator : Behaviour
    {
        readonly System.Collections.Generic.HashSet<string> triggers = new System.Collections.Generic.HashSet<string>();
        public string state { get; private set; } = "";
        public float speed { get; set; } = 1f;
        public void SetTrigger(string name) => triggers.Add(name);
        public void ResetTrigger(string name) => triggers.Remove(name);
        public void Play(string stateName) => state = stateName;
        public void Play(string stateName, int layer) => state = stateName;
        public void Play(string stateName, int layer, float normalizedTime) => state = stateName;
        /// <summary>
        /// Bools share the triggers' set, so GetBool is true after SetTrigger of that name; Unity
        /// keeps bools and triggers apart.
        /// </summary>
        public void SetBool(string name, bool value) { if (value) triggers.Add(name); else triggers.Remove(name); }
        public bool GetBool(string name) => triggers.Contains(name);
    }
}
