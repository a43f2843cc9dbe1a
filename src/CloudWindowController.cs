using Garmerel.Native.Crossplatform.Cloud;
using UnityEngine;

/// <summary>
/// Shown when the cloud save differs from the progress on the device: the level and money of each
/// ({level, money}); the player keeps one. Either choice ends the cloud load (CloudDelegate's
/// OnFinish) and marks the account's cloud save as synced.
/// </summary>
public class CloudWindowController : WindowController
{
	[SerializeField]
	private UILabel localLevelLabel;
	[SerializeField]
	private UILabel localMoneyLabel;
	[SerializeField]
	private UILabel cloudLevelLabel;
	[SerializeField]
	private UILabel cloudMoneyLabel;
	[SerializeField]
	private GameObject localBtn;
	[SerializeField]
	private GameObject cloudBtn;

	protected override void Start()
	{
		base.Start();
		UIEventListener.Get(localBtn).onClick += OnLocalClick;
		UIEventListener.Get(cloudBtn).onClick += OnCloudClick;
		Open(true);
	}

	public void Load(string[] localArgs, string[] cloudArgs)
	{
		localLevelLabel.text = localArgs[0];
		localMoneyLabel.text = localArgs[1];
		cloudLevelLabel.text = cloudArgs[0];
		cloudMoneyLabel.text = cloudArgs[1];
	}

	private void OnLocalClick(GameObject btn)
	{
		UserData.instance.isCloudAuthSynced = true;
		UserData.instance.Save();
		Close(true, true);
		CloudDelegate.InvokeOnFinish(CloudDelegate.ECloudStatusCode.None);
	}

	/// <summary>
	/// The cloud's save replaces the device's progress.
	/// </summary>
	private void OnCloudClick(GameObject btn)
	{
		FindObjectOfType<CloudDelegate>().SetLocalData();
		UserData.instance.isCloudAuthSynced = true;
		UserData.instance.Save();
		Close(true, true);
		CloudDelegate.InvokeOnFinish(CloudDelegate.ECloudStatusCode.Same);
	}
}
