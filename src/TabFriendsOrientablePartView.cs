/*
 * Holds one orientation's check-all, send and invite buttons, send title, check-all tick and send
 * text behind read-only properties; the buttons controller keeps a landscape and a portrait
 * instance and updates both in step.
 */
using UnityEngine;


public class TabFriendsOrientablePartView : MonoBehaviour
{
    [SerializeField] private GameObject checkAllBtn;
    [SerializeField] private GameObject sendBtn;
    [SerializeField] private GameObject inviteBtn;
    [SerializeField] private UILabel sendBtnTitle;
    [SerializeField] private UISprite tickAllSprite;
    [SerializeField] private GameObject sendText;

    public GameObject CheckAllBtn
    {
        get { return checkAllBtn; }
    }

    public GameObject SendBtn
    {
        get { return sendBtn; }
    }

    public GameObject InviteBtn
    {
        get { return inviteBtn; }
    }

    public UILabel SendBtnTitle
    {
        get { return sendBtnTitle; }
    }

    public UISprite TickAllSprite
    {
        get { return tickAllSprite; }
    }
    public GameObject SendText
    {
        get { return sendText; }
    }
}
