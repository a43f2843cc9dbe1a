/*
 * Banner window that opens itself on Start and offers either login through FacebookAuthorizer or
 * closing. After the login callback runs, it shows the map by context or, when
 * dontLoadMapOnSuccess is set, only closes the window.
 */
using UnityEngine;

public class VKBannerWindowController : WindowController
{
    [SerializeField]
    private GameObject VKBtn;
    [SerializeField]
    private GameObject closeBtn;

    public bool dontLoadMapOnSuccess;

    protected override void Start()
    {
        base.Start();

        UIEventListener.Get(VKBtn).onClick += OnVKClick;
        // Close listens to onPress, which fires on both press and release; OnCloseClick acts only
        // on the press.
        UIEventListener.Get(closeBtn).onPress += OnCloseClick;

        Open();
    }

    private void OnVKClick(GameObject btn)
    {
        // The callback ignores both of its arguments, so it behaves the same for any login result.
        var auth = new FacebookAuthorizer(VKBtn, (isChange, platform) =>
        {
            //don't load map if dontLoadMapOnSuccess == true
            if (!dontLoadMapOnSuccess)
            {
                GlobalSceneManager.instance.ShowMapAccordingToContext();
            }
            else
            {
                Close(false, true);
            }
        });

        auth.Authorize();
    }

    private void OnCloseClick(GameObject btn, bool isPressed)
    {
        if (isPressed)
        {
            Close(false, true);
        }
    }
}
