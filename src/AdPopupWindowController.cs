/*
 * Shows a localized promotional popup for a numeric id, with a picture, a close button and an
 * action button that report false or true to an optional callback before closing. Load fills the
 * texts, subscribes to the clicks and to screen-orientation changes, picks the landscape or
 * portrait drop panel, fills it with boost previews and opens the window. OnClosed removes the
 * orientation subscription.
 */
using UnityEngine;
using System;


public class AdPopupWindowController : WindowController {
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

    [SerializeField]
    private GameObject dropPanelLandscape;
    [SerializeField]
    private GameObject dropPanelPortrait;
    [SerializeField]
    private GameObject boostItem;

    private GameObject dropPanel;

    private Action<bool> callback;

    public void Load(int dotID, System.Action<bool> callback = null ) {
        this.callback = callback;
        // Each text is a locale key with the id appended, so dotID 3 reads
        // "integration-popup-title-3".
        title.text = LocaleManager.instance.GetItem("integration-popup-title-" + dotID);
        buttonTitle.text = LocaleManager.instance.GetItem("integration-popup-button-" + dotID);
        description.text = LocaleManager.instance.GetItem("integration-popup-description-" + dotID);
        // The picture object is switched off while its url changes and then switched on again, so
        // it becomes active with the new url already set.
        picture.gameObject.SetActive(false);
        picture.url = LocaleManager.instance.GetItem("integration-popup-picture-" + dotID);
        picture.gameObject.SetActive(true);
        

        UIEventListener.Get(this.closeBtn).onClick += OnCloseClick;
        UIEventListener.Get(this.doBtn).onClick += OnDoClick;

        GlobalSceneManager.instance.onScreenOrientationChange += OnOrientationChange;

        // The orientation handler runs by hand first so that dropPanel is assigned before
        // CreateDrops reads it; a null dropPanel would throw at the FindChild call.
        OnOrientationChange(Screen.orientation);
        CreateDrops();
        Open(true);
    }

    private void CreateDrops()
    {
        // The drop previews always come from the BELVEMEX_ID integration item, whatever dotID was
        // passed.
        var item = IntegrationLibrary.instance.GetItem(IntegrationLibrary.BELVEMEX_ID);
        UITable table = dropPanel.transform.FindChild("place").GetComponent<UITable>();

        foreach( var el in item.drops.GetBoostItems())
        {
            AddBoostPreview(BoostLibrary.instance.GetItem(el.libItem), table);
        }

        table.Reposition();
    }




    private void AddBoostPreview(BoostLibItem data, UITable table)
    {

       
    }

    

    void OnOrientationChange(ScreenOrientation newOrientation)
    {
        bool offerIsLandscape = false;

        // The branch reads Screen.orientation, not the newOrientation argument. Landscape and
        // LandscapeRight pick the landscape panel, and every other value, including portrait and
        // unknown, picks the portrait one.
        if (Screen.orientation == ScreenOrientation.Landscape || Screen.orientation == ScreenOrientation.LandscapeRight || offerIsLandscape)
        {
            dropPanelLandscape.SetActive(true);
            dropPanelPortrait.SetActive(false);
            dropPanel = dropPanelLandscape;
        }
        else
        {
            dropPanelLandscape.SetActive(false);
            dropPanelPortrait.SetActive(true);
            dropPanel = dropPanelPortrait;
        }

        CreateDrops();
    }

    void OnCloseClick(GameObject btn) {
        if (callback != null)
            callback(false);
        this.Close(false,true);
    }

    void OnDoClick(GameObject btn)
    {
        if (callback != null)
            callback(true);
        this.Close(false,true);
    }

    protected override void OnClosed()
    {
        base.OnClosed();
        // Removing the handler here stops orientation events from reaching this window once it has
        // closed.
        GlobalSceneManager.instance.onScreenOrientationChange -= OnOrientationChange;
    }
}
