/*
 * Shows one news item with its title, description and downloaded picture. The action button opens
 * the item's link and closes the window, and the close button just closes it. An optional callback
 * runs after either button's close, once OnClosed fires.
 */
using System;
using UnityEngine;

public class NewsWindowController : WindowController
{
    [SerializeField]
    private UILabel title;

    [SerializeField]
    private UILabel description;

    [SerializeField]
    private UILabel buttonTitle;

    [SerializeField]
    private GameObject closeBtn;

    [SerializeField]
    private GameObject doBtn;

    [SerializeField]
    private DownloadTexTop picture;

    private NewsData data;

    private Action callback;

    public void Load(NewsData data, Action callback = null)
    {
        this.data = data;
        this.callback = callback;

        title.text = data.title;
        description.text = data.description;

        // The picture object is hidden while its url changes and then shown again.
        picture.gameObject.SetActive(false);
        picture.url = data.pictureURL;
        picture.gameObject.SetActive(true);

        UIEventListener.Get(closeBtn).onClick += OnCloseClick;
        UIEventListener.Get(doBtn).onClick += OnDoClick;

        Open();
    }

    private void OnCloseClick(GameObject btn)
    {
        Close();
    }

    private void OnDoClick(GameObject btn)
    {
        Application.OpenURL(data.link);
        Close();
    }

    protected override void OnClosed()
    {
        base.OnClosed();

        // The callback is optional, and Load defaults it to null.
        if (callback != null)
        {
            callback();
        }
    }
}
