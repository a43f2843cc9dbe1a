// Stand-in for 2D Toolkit's tk2dCamera: a pixel-perfect orthographic camera (one world unit a screen pixel at zoom 1).
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
    [SerializeField] float zoomFactor = 1f;

    public float ZoomFactor { get => zoomFactor; set { zoomFactor = value; UpdateCameraMatrix(); } }

    internal override string Shown() => "zoom " + zoomFactor.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>The resolution the camera is laid out for: the screen's.</summary>
    public Vector2 resolution => new Vector2(Screen.width, Screen.height);

    /// <summary>What the camera sees, in world units around its position.</summary>
    public Rect ScreenExtents
    {
        get
        {
            float w = Screen.width / zoomFactor, h = Screen.height / zoomFactor;
            return new Rect(-w / 2, -h / 2, w, h);
        }
    }

    /// <summary>Sets the Unity camera on this object to the zoom and the screen size.</summary>
    public void UpdateCameraMatrix()
    {
        Camera cam = gameObject != null ? GetComponent<Camera>() : null;
        if (cam == null) return;
        cam.orthographic = true;
        cam.orthographicSize = Screen.height / 2f / zoomFactor;
    }

    void Awake() => UpdateCameraMatrix();
    void Update() => UpdateCameraMatrix();
}
