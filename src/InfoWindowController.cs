/*
 * A one-button message window. Load sets the texts and stores a callback, and the OK click closes
 * the window before running the callback.
 */
using System;
using UnityEngine;

public class InfoWindowController : WindowController
{
	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private UILabel descriptionLabel;

	[SerializeField]
	private UILabel okButtonLabel;

	[SerializeField]
	private GameObject okBtn;

	private Action _callback;

	protected override void Start()
	{
		base.Start();
		UIEventListener.Get(okBtn).onClick += OnOkClick;
		Open(true);
	}

	public void Load(string title, string description, Action callback)
	{
		// A null or empty title leaves the title label's existing text in place.
		if (!string.IsNullOrEmpty(title))
		{
			titleLabel.text = title;
		}
		descriptionLabel.text = description;
		_callback = callback;
	}

	public void Load(string title, string description, string buttonTitle, Action callback)
	{
		// The LabelTranslator on the button label is disabled before the caller's caption is
		// written to it.
		okButtonLabel.GetComponent<LabelTranslator>().enabled = false;
		okButtonLabel.text = buttonTitle;
		Load(title, description, callback);
	}

	private void OnOkClick(GameObject btn)
	{
		Close(true, true);
		if (_callback != null)
		{
			_callback();
		}
	}
}
