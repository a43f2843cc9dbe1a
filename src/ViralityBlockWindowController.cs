using UnityEngine;

/// <summary>
/// Tells the player that a friend action is not available now: a title, a text and OK.
/// </summary>
public class ViralityBlockWindowController : WindowController
{
	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private UILabel descriptionLabel;

	[SerializeField]
	private GameObject okBtn;

	protected override void Start()
	{
		base.Start();
		UIEventListener.Get(okBtn).onClick += OnOkClick;
		Open(true);
	}

	public void Load(string title, string description)
	{
		titleLabel.text = title;
		descriptionLabel.text = description;
	}

	private void OnOkClick(GameObject btn)
	{
		Close(true, true);
	}
}
