using System;
using UnityEngine;

/// <summary>
/// Where the player writes the feedback: Write opens the support page and marks the feedback as
/// sent, which reports true; Close reports false.
/// </summary>
public class WindowFeedbackSendController : WindowController
{
	[SerializeField]
	private GameObject writeBtn;

	[SerializeField]
	private GameObject closeBtn;

	private Action<bool> callback;

	protected override void Start()
	{
		base.Start();
		UIEventListener.Get(writeBtn).onClick += OnWriteClick;
		UIEventListener.Get(closeBtn).onClick += OnCloseClick;
		Open(true);
	}

	public void Load(Action<bool> callback)
	{
		this.callback = callback;
	}

	private void OnWriteClick(GameObject btn)
	{
		Main.OpenSupportWebView();
		UserData.instance.feedbackSended = true;
		UserData.instance.Save();
		Close(true, true);
		if (callback != null)
		{
			callback(true);
		}
	}

	private void OnCloseClick(GameObject btn)
	{
		Close(true, true);
		if (callback != null)
		{
			callback(false);
		}
	}
}
