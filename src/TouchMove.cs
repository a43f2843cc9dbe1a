/*
 * Pans the tk2d camera sideways with a one-finger drag, keeps its x inside a band around its
 * starting position, and eases it back to the default zoom after a double tap or a ZoomOut call.
 * It shares static state with TouchZoom: a drag is ignored while TouchZoom.zoomPhase is set.
 * Clearing ortographSizeReset stops TouchZoom's own easing so this class can bring ZoomFactor back
 * to defaultCamSize, after which it copies that value into TouchZoom.tempZoomFactor. Start must
 * run before any static method, since it fills CamGO, tk2dCam and the defaults.
 */
using UnityEngine;


public class TouchMove : MonoBehaviour

{
    public static bool movePhase = false;

    public float moveSpeed = 1f;

    public float smoothCamSize = 20f;

    public static bool touchAvailable = false;

    public static GameObject CamGO;

    public static tk2dCamera tk2dCam;

    private Vector3 defaultCamPos;

    public static float defaultCamSize;

    private Vector3 limCamPos;

    private static float timeBetweenDoubleTap = 0f;

    private static float timePrevTap = 0f;

    private static float timeCurrentTap = 0f;

    private static bool firstTapDone = false;

    public static Vector3 startPos = Vector3.zero;

    private Vector3 touchVelocity = Vector3.zero;

    private const float doubleTapSpeedReg = 0.25f;

    public static bool ortographSizeReset = true;

    public bool lerpZoom = true;

    public bool debugMode = true;

    private void OnEnable()
    {
        touchAvailable = true;
    }

    private void Start()
    {
        CamGO = GameObject.Find("tk2dCamera");
        tk2dCam = CamGO.GetComponent<tk2dCamera>();
        defaultCamSize = tk2dCam.ZoomFactor;
        startPos = CamGO.transform.position;
    }

    private void Update()
    {
        if (touchAvailable)
        {
            if (Input.touchCount == 1
                && Input.GetTouch(0).phase == TouchPhase.Moved && !TouchZoom.zoomPhase)
            {
                movePhase = true;
                Vector2 touchDeltaPosition = Input.GetTouch(0).deltaPosition;
                // Scaling by ZoomFactor makes the same finger movement pan farther when the zoom
                // factor is larger.
                transform.Translate(-touchDeltaPosition.x * Time.deltaTime * tk2dCam.ZoomFactor * moveSpeed, 0f, 0f);
            }

            if (Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    movePhase = false;
                }
            }

            if (Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    // Every release of a single touch counts as a tap, including the release at
                    // the end of a drag.
                    TouchMove.ResetCam();
                }
            }
        }

        // The band reaches as far on each side as the distance between the start x and the
        // camera's resolution width. For example, a start x of 512 with a width of 1024 allows x
        // from 0 to 1024.
        float xMin = startPos.x - Mathf.Abs(startPos.x - tk2dCam.resolution.x);
        float xMax = startPos.x + Mathf.Abs(startPos.x - tk2dCam.resolution.x);
              
        limCamPos = CamGO.transform.position;
        limCamPos.x = Mathf.Clamp(CamGO.transform.position.x, xMin, xMax);
        CamGO.transform.position = limCamPos;

        //reset ortographsize after zoom scale
        if (!ortographSizeReset
            && tk2dCam.ZoomFactor != defaultCamSize)
        {
            if (!lerpZoom)
            {
                tk2dCam.ZoomFactor = defaultCamSize;
                TouchZoom.tempZoomFactor = tk2dCam.ZoomFactor;
                ortographSizeReset = true;
            }
            else
            {
                tk2dCam.ZoomFactor = Mathf.Lerp(tk2dCam.ZoomFactor, defaultCamSize, Time.deltaTime * smoothCamSize);

                // Lerp never quite arrives, so the factor is snapped once it is within 0.085 above
                // the default. A factor below the default passes this test at once and is snapped
                // immediately.
                if (tk2dCam.ZoomFactor < defaultCamSize + 0.085f)
                {
                    tk2dCam.ZoomFactor = defaultCamSize;
                    TouchZoom.tempZoomFactor = tk2dCam.ZoomFactor;
                    ortographSizeReset = true;
                }
            }
        }
    }

    public static void ResetCam()
    {


        // firstTapDone flips on each call, so releases alternately write timePrevTap and
        // timeCurrentTap. After the first two releases, the gap always spans the latest two.
        if (!firstTapDone)
        {
            timePrevTap = Time.time;

        }
        else
        {
            timeCurrentTap = Time.time;
        }

        if (timePrevTap != 0 && timeCurrentTap != 0)
        {
            timeBetweenDoubleTap = timeCurrentTap - timePrevTap;
            timeBetweenDoubleTap = Mathf.Abs(timeBetweenDoubleTap);

            // Releases at 10.0 s and 10.2 s give a gap of 0.2, which is below 0.25, so a zoomed
            // camera recentres. At the default zoom nothing happens.
            if (timeBetweenDoubleTap < doubleTapSpeedReg
                && tk2dCam.ZoomFactor != defaultCamSize)
            {
                Debug.Log("Return to default scale");
                ResetCamPos();
                TouchZoom.tempZoomFactor = tk2dCam.ZoomFactor;

                ortographSizeReset = false;
            }

        }

        firstTapDone = !firstTapDone;

    }

    public static void ZoomOut()
    {
        if (tk2dCam.ZoomFactor != defaultCamSize)
        {
            Debug.Log("Return to default scale");
            ResetCamPos();
            TouchZoom.tempZoomFactor = tk2dCam.ZoomFactor;

            ortographSizeReset = false;
        }
    }

    private static void ResetCamPos()
    {
        Vector3 camPos = CamGO.transform.position;
        camPos.x = startPos.x;
        CamGO.transform.position = camPos;
    }

    private void OnGUI()
    {
        if (debugMode)
        {
            GUI.TextArea(new Rect(100f, 200f, 50f, 50f), defaultCamSize.ToString());
            GUI.TextArea(new Rect(200f, 200f, 50f, 50f), tk2dCam.ZoomFactor.ToString());
            GUI.TextArea(new Rect(300f, 200f, 50f, 50f), timeBetweenDoubleTap.ToString());
        }
    }
}
