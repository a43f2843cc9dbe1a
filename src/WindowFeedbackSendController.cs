using System;
using UnityEngine;

/// <summary>
/// Where the player writes the feedback: Write opens the support page, marks the feedback as sent
/// and gives its reward (feedbackPrizeCount bows, which the map then shows), which reports true;
/// Close reports false.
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
		UserData.instance.money.AddCount(CurrencyLibrary.instance.GetItem(Currency.Money).name, Controls.instance.feedbackPrizeCount);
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
