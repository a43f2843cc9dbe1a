using UnityEngine;

/// <summary>
/// A friend's avatar on the map, standing on the pillow of the level the friend has reached. Up to three stand on one
/// pillow; the later ones are drawn in front.
/// </summary>
public class MapFriend : MonoBehaviour
{
    [SerializeField]
    private DownloadTexTop avatar;

    [SerializeField]
    private UITexture avatarTexture;

    [SerializeField]
    private UILabel nameLabel;

    /// <summary>
    /// Shows the friend; index is the friend's place among the friends on the same pillow.
    /// </summary>
    public void Load(FriendData friend, int index)
    {
        nameLabel.text = friend.FirstName;

        avatarTexture.depth += index;
        nameLabel.depth += index;

        // Turning the avatar off and on again makes it load the new url.
        avatar.gameObject.SetActive(false);
        avatar.url = friend.AvatarUrl;
        avatar.gameObject.SetActive(true);
    }
}
