/*
 * Polls Screen.orientation every frame and raises ToLandscapeEvent or ToPortraitEvent only when it
 * differs from the last value seen. Anything other than Portrait or PortraitUpsideDown, Unknown
 * and AutoRotation included, counts as landscape.
 */
using System;
using UnityEngine;

public class OrientationController : MonoBehaviour
{
    private ScreenOrientation orientationCurrent;

    public OrientationController()
    {
    }

    public event Orientation ToLandscapeEvent;

    public event Orientation ToPortraitEvent;

    private void Start()
    {
        // Resetting to Unknown makes the first check fire an event for the current orientation,
        // unless the screen itself reports Unknown; handlers added in Awake receive it.
        this.orientationCurrent = ScreenOrientation.Unknown;
        this.UpdateOrientation();
    }

    private void Update()
    {
        this.UpdateOrientation();
    }

    public bool IsLandscape()
    {
        if (this.orientationCurrent == ScreenOrientation.Portrait || this.orientationCurrent == ScreenOrientation.PortraitUpsideDown)
        {
            return false;
        }
        return true;
    }

    public void UpdateOrientation()
    {
        ScreenOrientation orientation = Screen.orientation;
        // Repeated frames with the same orientation raise nothing.
        if (this.orientationCurrent == orientation)
        {
            return;
        }
        this.orientationCurrent = orientation;
        if (this.IsLandscape())
        {
            this.ToLandscape();
            return;
        }
        this.ToPortrait();
    }

    private void ToLandscape()
    {
        if (this.ToLandscapeEvent != null)
        {
            this.ToLandscapeEvent(this, EventArgs.Empty);
        }
    }

    private void ToPortrait()
    {
        if (this.ToPortraitEvent != null)
        {
            this.ToPortraitEvent(this, EventArgs.Empty);
        }
    }

    public delegate void Orientation(object sender, EventArgs e);
}
