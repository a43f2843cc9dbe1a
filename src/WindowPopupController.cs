/*
 * Popup that shows a text without joining WindowsManager's opened list or showing a hider, then
 * closes two seconds later or on OnClick.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WindowPopupController : WindowController
{
    [SerializeField]
    private UILabel text;

    /// <summary>
    /// Awake runs before Start, so the base Start skips the hider for this popup.
    /// </summary>
    public void Awake()
    {
        showHider = false;
    }

    public void Load(string text)
    {
    	this.text.text = text;

        Open(false);

        StartCoroutine(BlockWait());
    }

    IEnumerator BlockWait()
    {
        yield return new WaitForSeconds(2);

        Close(false, true);
    }

    private void OnClick()
    {
        Close(false, true);
    }
}
