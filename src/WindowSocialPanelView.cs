using UnityEngine;

/// <summary>
/// A window's panel for asking a friend for help: the friend's picture and name, and the ask button.
/// </summary>
public class WindowSocialPanelView : MonoBehaviour
{
    [SerializeField]
    private GameObject _button;

    [SerializeField]
    private UILabel _panelLabel;

    [SerializeField]
    private DownloadTexTop _avatar;

    public GameObject ButtonObject
    {
        get { return _button; }
    }

    public UILabel PanelLabel
    {
        get { return _panelLabel; }
    }

    /// <summary>
    /// Shows the panel with the level's friend to invite (LevelScene.levelData.friendForInvite).
    /// </summary>
    public void Load()
    {
        gameObject.SetActive(true);

        BaseFriendData friend = LevelScene.levelData.friendForInvite;
        if (friend == null)
        {
            return;
        }

        _panelLabel.text = friend.FirstName + " " + friend.LastName;
        _panelLabel.CheckFriendsNameHasNotSupportedSymbols();

        // Toggled off and on so the texture loader starts again with the new url.
        _avatar.url = friend.AvatarUrl;
        _avatar.gameObject.SetActive(false);
        _avatar.gameObject.SetActive(true);
    }

    public void TurnOff()
    {
        gameObject.SetActive(false);
    }
}
