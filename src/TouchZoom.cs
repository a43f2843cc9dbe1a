/*
 * Turns a two-finger pinch into a target zoom, tempZoomFactor, held between the camera's starting
 * ZoomFactor and maxScale, then eases the tk2d camera toward it each frame. Pinches are read only
 * while touchAvailable is set and the screen is smaller than 1024 by 768 in the current
 * orientation. TouchMove shares the target: while its ortographSizeReset flag is cleared, this
 * class leaves ZoomFactor alone.
 */
using UnityEngine;


public class TouchZoom : MonoBehaviour

{
    public static bool zoomPhase = false;

    public static bool touchAvailable = false;

    public tk2dCamera selectedCamera;

    public static float minScale = 0f;

    [Range(0f, 5f)]
    public float maxScale = 2f;

    public bool initOnStart;

    public float tk2dCamSpeed = 0.005f;
    public float editZoomAfter = 2f;

    public static bool firstZoom = false;

    public static float tempZoomFactor;

    public static float scaleFactor = 1f;

    private void Start()
    {
        minScale = selectedCamera.ZoomFactor;

        tempZoomFactor = minScale;
    }

    private void OnEnable()
    {
        touchAvailable = initOnStart;
    }

    private void Update()
    {
        if (touchAvailable
            && ((Screen.orientation == ScreenOrientation.LandscapeLeft ||
                 Screen.orientation == ScreenOrientation.LandscapeLeft ||
                 Screen.orientation == ScreenOrientation.LandscapeRight) &&
                (Screen.currentResolution.height < 768 || Screen.currentResolution.width < 1024)
                ||
                (Screen.orientation == ScreenOrientation.Portrait ||
                 Screen.orientation == ScreenOrientation.PortraitUpsideDown) &&
                (Screen.currentResolution.height < 1024 || Screen.currentResolution.width < 768)))
        {
            if (Input.touchCount == 2)
            {
                zoomPhase = true;

                Touch touchZero = Input.GetTouch(0);
                Touch touchOne = Input.GetTouch(1);

                Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
                Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

                float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

                // Fingers that move from 200 to 250 apart give a difference of -50, so with
                // tk2dCamSpeed 0.005 the target rises by 0.25.
                float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

                tempZoomFactor -= deltaMagnitudeDiff * tk2dCamSpeed;
                tempZoomFactor = Mathf.Clamp(tempZoomFactor, minScale, maxScale);
            }
            else
            {
                zoomPhase = false;
            }
        }

        if (tempZoomFactor != selectedCamera.ZoomFactor
            && TouchMove.ortographSizeReset)
        {
            if (tempZoomFactor != 0 )
            {
                // Ratio of the current zoom to the target, taken before this frame's step. A zero
                // target skips it so there is no division by zero.
                scaleFactor = selectedCamera.ZoomFactor / tempZoomFactor;
            }

            // With deltaTime * 10 as the step, at 60 frames per second each frame covers about a
            // sixth of the remaining distance.
            selectedCamera.ZoomFactor = Mathf.Lerp(selectedCamera.ZoomFactor, tempZoomFactor, Time.deltaTime * 10f);
        }
    }
}
