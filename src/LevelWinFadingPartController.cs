/*
 * Shows a fading overlay on the level-win screen for one of three outcomes: first place, friends
 * outscored, or friends outleveled. Each public method activates its own banner and then fades in,
 * animates the stars and enables the buttons.
 */
using UnityEngine;

public class LevelWinFadingPartController : MonoBehaviour
{
    [SerializeField]
    private LevelWinStarsContentController  starsController;
    [SerializeField]
    private LevelWinButtonsController       fadingPartButtonsController;
    [SerializeField]
    private TweenAlpha                      animationFade;
    [SerializeField]
    private GameObject                      uiFirstPlace;
    [SerializeField]
    private GameObject                      uiFriendsScoreOutrun;
    [SerializeField]
    private GameObject                      uiFriendsLevelOutrun;

    private EventDelegate                   animationFadeCallback;
    
    private void Awake()
    {
        // A disabled MonoBehaviour's Start is deferred until it is enabled, so the buttons
        // controller wires itself only when Show runs.
        fadingPartButtonsController.enabled = false;
    }

    public void ShowFirstPlace()
    {
        uiFirstPlace.SetActive(true);
        Show();
    }

    public void ShowFriendsScoreOutrun()
    {
        uiFriendsScoreOutrun.SetActive(true);
        Show();
    }

    public void ShowFriendsLevelOutrun()
    {
        uiFriendsLevelOutrun.SetActive(true);
        Show();
    }

    private void Show()
    {
        animationFade.enabled = true;
        starsController.AnimateStarsForFadingPart();
        fadingPartButtonsController.enabled = true;
    }
}
