/*
 * Shown in place of the friends list when the account is not synchronized, this panel starts
 * Facebook authorization from its button and routes the outcome back to the owning window. While
 * authorization runs, the click disables the window's main buttons, and a failure turns them back
 * on. On success it compares the synchronized account with the value saved at click time. If the
 * account is unchanged on a level scene, it replays the window animation and restarts the social
 * controller. Otherwise it opens the map for a start-level window, or closes the window.
 */
using System.Collections;
using Garmerel.Native.Crossplatform;
using UnityEngine;

public class AuthPanelController : MonoBehaviour, IAnimatedSocialPanel
{
	[SerializeField]
	private GameObject button;

	[SerializeField]
	private TweenPosition animator;

	[SerializeField]
	private SocialFriendsWindowController windowController;

	private string oldSynchronizedAccountValue;

	private void Start()
	{
		UIEventListener.Get(button).onClick += OnButtonClick;
	}

	public void Animate()
	{
		animator.Restart();
	}

	public void TurnGameObjectOn()
	{
		gameObject.SetActive(true);
	}

	public void TurnGameObjectOff()
	{
		gameObject.SetActive(false);
	}

	private void OnButtonClick(GameObject btn)
	{
		windowController.MainPartButtonsController.SetButtonsCollidersEnabled(false);
		// Saved here so the success callback can tell whether authorization switched to a
		// different synchronized account.
		oldSynchronizedAccountValue = SettingsManager.GetSynchronizedAccount();
		FacebookAuthorizer facebookAuthorizer = new FacebookAuthorizer(button, OnSuccesFacebookAuthorization, OnFailedFacebookAuthorization);
		facebookAuthorizer.Authorize();
	}

	private void OnSuccesFacebookAuthorization(bool isChange, string platform)
	{
		string synchronizedAccount = SettingsManager.GetSynchronizedAccount();
		// An unchanged account on a level scene keeps the window open and reloads its social part.
		// The coroutine is started first so that its wait overlaps the two reverse animations.
		if (synchronizedAccount == oldSynchronizedAccountValue && GlobalSceneManager.instance.IsLevelScene())
		{
			StartCoroutine(AfterAnimationCoututine());
			animator.PlayReverse();
			windowController.Animator.PlayReverse();
		}
		else if (windowController is StartLevelWindowController)
		{
			GlobalSceneManager.instance.ShowMap(0, null);
		}
		else
		{
			windowController.Close(false, true);
		}
	}

	private void OnFailedFacebookAuthorization(bool isErrorSync)
	{
		windowController.MainPartButtonsController.SetButtonsCollidersEnabled(true);
	}

	private IEnumerator AfterAnimationCoututine()
	{
		yield return new WaitForSeconds(GlobalSceneManager.maxTimeForAnimation);
		windowController.Animator.PlayForward();
		windowController.Animator.enabled = false;
		// Start is called directly so the controller runs its synchronization and network check
		// again and, if it passes, requests the top list.
		windowController.SocialController.enabled = true;
		windowController.SocialController.Start();
		windowController.MainPartButtonsController.SetButtonsCollidersEnabled(true);
		yield return new WaitForSeconds(GlobalSceneManager.maxTimeForAnimation);
	}
}
