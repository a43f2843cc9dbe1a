/*
 * Shows a two-button confirm dialog. Load sets the title and text and stores a callback. Start
 * wires the OK button, the cancel button and the escape key. Either button closes the window and
 * passes true (OK) or false (cancel) to the callback. Both click handlers remove the escape hook
 * added in Start, so it no longer fires after the dialog closes through a button.
 */
using System;
using UnityEngine;

public class AlertWindowController : WindowController
{
	[SerializeField]
	private GameObject okBtn;

	[SerializeField]
	private GameObject cancelBtn;

	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private UILabel descriptionLabel;

	/// <summary>
	/// When set, every Load call swaps the two buttons' positions, so calling Load twice on one
	/// window puts them back where they started.
	/// </summary>
	public bool swapButtonsOnLoad;

	private Action<bool> callback;

	protected override void Start()
	{
		base.Start();
		UIEventListener.Get(okBtn).onClick += OnOKClick;
		UIEventListener.Get(cancelBtn).onClick += OnCancelClick;
		Main.instance.onEscapeClick += Cancel;
		Open(true);
		LevelScene.shownQuitConfirm = false;
	}

	/// <summary>
	/// Escape routes here with a null button, so it runs exactly the same cancel path as a click.
	/// </summary>
	private void Cancel()
	{
		OnCancelClick(null);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	public void Load(string title, string description, Action<bool> callback = null)
	{
		TrySwapButtonsOnLoad();
		if (string.IsNullOrEmpty(title))
		{
			// A null or empty title falls back to the localized default confirm title.
			title = LocaleManager.instance.GetItem("confirm-window-title");
		}
		titleLabel.text = title;
		descriptionLabel.text = description;
		this.callback = callback;
	}

	private void OnOKClick(GameObject btn)
	{
		Main.instance.onEscapeClick -= Cancel;
		Close(true, true);
		if (callback != null)
		{
			callback(true);
		}
	}

	private void OnCancelClick(GameObject btn)
	{
		Main.instance.onEscapeClick -= Cancel;
		Close(true, true);
		if (callback != null)
		{
			callback(false);
		}
		// When a tutorial scenario is running (any value other than -1), cancelling reapplies the
		// tutorial's input restrictions after the callback runs.
		if (TutorialController.GetCurrentScenario() != -1)
		{
			HiderWithHighlightedAreaManager.Instance.SetInputRestrictions();
		}
	}

	private void TrySwapButtonsOnLoad()
	{
		if (swapButtonsOnLoad)
		{
			SwapButtons();
		}
	}

	public void SwapButtons()
	{
		Vector3 position = okBtn.transform.position;
		okBtn.transform.position = cancelBtn.transform.position;
		cancelBtn.transform.position = position;
	}
}
