using System;
using UnityEngine;

/// <summary>
/// Asks a paying player to write feedback for a reward: Yes reports true, No and Close false.
/// </summary>
public class WindowFeedbackAskController : WindowController
{
	[SerializeField]
	private GameObject yesBtn;

	[SerializeField]
	private GameObject noBtn;

	[SerializeField]
	private GameObject closeBtn;

	private Action<bool> callback;

	protected override void Start()
	{
		base.Start();
		UIEventListener.Get(yesBtn).onClick += OnYesClick;
		UIEventListener.Get(noBtn).onClick += OnNoClick;
		UIEventListener.Get(closeBtn).onClick += OnNoClick;
		Open(true);
	}

	public void Load(Action<bool> callback)
	{
		this.callback = callback;
	}

	private void OnYesClick(GameObject btn)
	{
		Close(true, true);
		if (callback != null)
		{
			callback(true);
		}
	}

	private void OnNoClick(GameObject btn)
	{
		Close(true, true);
		if (callback != null)
		{
			callback(false);
		}
	}
}
