// Stand-ins for the parts of Unity that draw (GUI, uGUI's Text): there is no renderer, so they keep values only.
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyle
    {
        public int fontSize { get; set; }
        public TextAnchor alignment { get; set; }
        public GUIStyle() { }
        /// <summary>
        /// This copy constructor copies only fontSize, and a null argument gives size 0; Unity's
        /// copy constructor copies all of the other style's settings, alignment and colors
        /// included.
        /// </summary>
        public GUIStyle(GUIStyle other) { fontSize = other?.fontSize ?? 0; }
        public GUIStyleState normal { get; } = new GUIStyleState();
    }
    public class GUIStyleState { public Color textColor { get; set; } }
    public class GUISkin { public GUIStyle label { get; } = new GUIStyle(); public GUIStyle box { get; } = new GUIStyle(); public GUIStyle button { get; } = new GUIStyle(); }

    public static class GUI
    {
        public delegate void WindowFunction(int id);
        public static GUISkin skin { get; } = new GUISkin();
        public static Color color { get; set; } = Color.white;
        public static int depth { get; set; }
        public static void Label(Rect r, string text) { }
        public static void Label(Rect r, string text, GUIStyle style) { }
        public static string TextArea(Rect r, string text) => text;
        /// <summary>
        /// Always false in this stub, so code behind a button never runs; Unity returns true in the
        /// frame the button is clicked.
        /// </summary>
        public static bool Button(Rect r, string text) => false;
        public static Rect Window(int id, Rect r, WindowFunction f, string title) => r;
        public static void DragWindow(Rect r) { }
        public static void DragWindow() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        /// <summary>
        /// Fixed values: every scene reports loaded and build index 0, whereas Unity gives each
        /// scene its build-settings index, or -1 when it is not in the build.
        /// </summary>
        public bool isLoaded => true;
        public int buildIndex => 0;
    }
    public enum LoadSceneMode { Single, Additive }

    /// <summary>Scenes are prefabs "Scenes/NAME" in the prefab table; a load happens at the end of the frame.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string name) => Engine.LoadScene(name);
        /// <summary>
        /// The mode is ignored, so Additive loads the same way as Single; in Unity, Additive keeps
        /// the scenes already loaded.
        /// </summary>
        public static void LoadScene(string name, LoadSceneMode mode) => Engine.LoadScene(name);
        public static AsyncOperation LoadSceneAsync(string name) { Engine.LoadScene(name); return new AsyncOperation(); }
        public static Scene GetActiveScene() => new Scene { name = Engine.CurrentScene };
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour { public Color color { get; set; } = Color.white; }
    public class Text : Graphic
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
        public Font font { get; set; }
        internal override string Shown() => "\"" + text + "\"";
    }
    public class Image : Graphic { public Sprite sprite { get; set; } internal override string Shown() => sprite != null ? "sprite " + sprite.name : null; }
    public class Button : Behaviour { public bool interactable { get; set; } = true; }
}
