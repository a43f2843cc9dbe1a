/*
 * Shows the feedback window reached from a rating below five. Close and later both refresh the
 * last-shown timestamp and close, while write opens the support web view and leaves the window
 * open.
 */
using UnityEngine;
using DorbeVans;

public class SubmitController: WindowController
{	[SerializeField]
	private GameObject closeBtn;
	[SerializeField]
	private GameObject laterBtn;
	[SerializeField]
	private GameObject writeBtn;

	protected override void Start()
	{	base.Start();

		showHider = true;

		UIEventListener.Get(closeBtn).onPress += OnCloseClick;
		UIEventListener.Get(laterBtn).onPress += OnCloseClick;
		UIEventListener.Get(writeBtn).onPress += OnWriteClick;

		Open(true);
	}

	private void OnCloseClick(GameObject btn, bool isPressed)
	{	if (isPressed)
		{	UserData.instance.lastShowRateApp = DorbeVan.GetTimestamp();
			Close(false, true);
		}
	}

	private void OnWriteClick(GameObject btn, bool isPressed)
	{	if (isPressed)
		{	Main.OpenSupportWebView();
		}
	}
}
