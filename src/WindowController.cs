/*
 * Base behaviour for NGUI windows. Start builds one-shot open and close delegates and, if
 * showHider is set, asks WindowsManager to show a hider over the parent. Open can register the
 * window with WindowsManager, then waits five frames, plays the open animation and sound and makes
 * the panel visible. Close unregisters the window and the hider and may re-enable map touch. It
 * then either destroys the window at once or lets the close animation finish; OnFadeOutComplete
 * destroys the object and calls OnClosed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WindowController : MonoBehaviour
{
    [SerializeField]
    protected UISprite background;
    [SerializeField]
    protected GameObject header;
    [SerializeField]
    protected GameObject body;

    protected EventDelegate openDelegate;
    protected EventDelegate closeDelegate;

    protected bool isOpened = false;
    protected bool isHideByAnotherWindow = false;
    /// <summary>
    /// Read in Start and Close; a subclass that sets it to false before Start, as in Awake, gets no
    /// hider.
    /// </summary>
    protected bool showHider = true;

    public void Open(bool needHide = true)
    {
        Debug.Log("Hider: window Open: " + gameObject.name);
        // Passing false keeps the window out of WindowsManager's opened list.
        if (needHide)
        {
            WindowsManager.instance.AddOpenedWindow(this);
        }
        isOpened = true;
        StartCoroutine(OpenCoroutine());
    }

    public bool HideByAnotherWindow
    {
        get
        {
            return isHideByAnotherWindow;
        }
        set
        {
            isHideByAnotherWindow = value;
        }
    }

    protected IEnumerator OpenCoroutine()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        if (GetComponent<WindowAnimation>())
        {
            // The open animation receives openDelegate, which calls OnOpened once.
            GetComponent<WindowAnimation>().Open(openDelegate);
        }

        AudioManager.instance.Play("window_open");

        Show();
    }

    public virtual void Close(bool forced = false, bool needHide = true)
    {
        SettingsManager.UnlockOrientation();

        // Map touch is restored only when the map scene object exists and the hider counter is at
        // most 1, before this window's hider is removed.
        if (GameObject.Find("MapScene(Clone)") && WindowsManager.instance.hiderCounter <= 1)
        {
            TouchMove.touchAvailable = true;
            TouchZoom.touchAvailable = true;
        }

        if (this == null || gameObject == null)
        {
            Debug.LogWarning("Hider: Trying to close destroyed window!!");
            WindowsManager.instance.RemoveHider();
        }
        else
        {
            Debug.Log("Hider: Closing window with name: " + gameObject.name);
            if (needHide)
            {
                WindowsManager.instance.RemoveOpenedWindow(this);
            }
            
            if (showHider)
            {
                WindowsManager.instance.RemoveHider();
            }

            // With no close delegate, or when forced, the window is destroyed now; otherwise the
            // close delegate calls OnFadeOutComplete when the animation ends.
            if ((closeDelegate == null) || forced)
            {
                OnFadeOutComplete();
            }

            // Unlike OpenCoroutine, this call needs a WindowAnimation component on the window.
            GetComponent<WindowAnimation>().Close(closeDelegate);

            AudioManager.instance.Play("window_close");

            isOpened = false;
        }
    }

    public virtual void CloseViaBackButton(bool forced = false)
    {
        Close(forced);
    }

    protected virtual void OnClosed()
    {
    }

    public void DisableHider()
    {
        WindowsManager.instance.RemoveHider();
    }

    public GameObject GetBody()
    {
        // Looks up a child named "Body" by path; the serialized body field is not used here.
        GameObject target = transform.Find("Body").gameObject;

        if (target == null)
        {
            throw new System.NullReferenceException();
        }
        else
        {
            return target;
        }
    }

    public GameObject GetHeader()
    {
        GameObject target = transform.Find("Header").gameObject;

        if (target == null)
        {
            throw new System.NullReferenceException();
        }
        else
        {
            return target;
        }
    }

    protected virtual void Start()
    {
        InstantiateOpenDelegate();
        InstantiateCloseDelegate();

        if (showHider)
        {
            WindowsManager.instance.ShowHider(transform.parent.gameObject);
        }
    }

    protected virtual void OnOpened()
    {
    }

    protected virtual void OnDestroy()
    {
        Debug.Log("Hider: window OnDestroy, name is " + gameObject.name);
    }

    protected void OnFadeOutComplete()
    {
        // Unity's Destroy takes effect at the end of the frame, so OnClosed still runs on a live
        // object.
        Destroy(gameObject);
        OnClosed();
    }

    protected void InstantiateOpenDelegate()
    {
        // EventDelegate finds the method by its name, so renaming OnOpened or OnFadeOutComplete
        // breaks these delegates without any compile error.
        openDelegate = new EventDelegate(this, "OnOpened");
        openDelegate.oneShot = true;
    }

    protected void InstantiateCloseDelegate()
    {
        closeDelegate = new EventDelegate(this, "OnFadeOutComplete");
        closeDelegate.oneShot = true;
    }

    protected virtual void Reposition()
    {
        StartCoroutine(RepositionCoroutine());
    }

    /// <summary>
    /// Bounds are measured three frames later, and the window is offset by half its widget size, so
    /// a 400×300 window goes to (-200, 150); the three listed controller types stay at the origin.
    /// </summary>
    protected IEnumerator RepositionCoroutine()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        Vector3 windowDimensions = NGUIMath.CalculateRelativeWidgetBounds(transform).size;

        Vector3 windowPosition = new Vector3();
        windowPosition.x = GetComponent<IntegrationNewsViewController>() || GetComponent<BookViewController>() || GetComponent<NoLivesWindowController>() ? 0 : -1.0f * windowDimensions.x / 2;
        windowPosition.y = GetComponent<IntegrationNewsViewController>() || GetComponent<BookViewController>() || GetComponent<NoLivesWindowController>() ? 0 : windowDimensions.y / 2;

        transform.localPosition = windowPosition;
    }

    /// <summary>
    /// Hide and Show change only the panel alpha, so the window stays active and registered.
    /// </summary>
    public virtual void Hide()
    {
        if (GetComponent<UIPanel>() != null)
        {
            GetComponent<UIPanel>().alpha = 0f;
        }
    }

    public virtual void Show()
    {
        if (GetComponent<UIPanel>() != null)
        {
            GetComponent<UIPanel>().alpha = 1f;
        }
    }
}
