/*
 * Shows a thank-you popup after an ad, optionally with a bow count, and closes it on a button
 * click or after three seconds. It drives its own WindowAnimation for opening and closing, and
 * destroys the GameObject when the close animation ends.
 */
using UnityEngine;

public class ThanksForAdWatchingWindowController : MonoBehaviour
{
	[SerializeField]
	private GameObject	btnWindow;
	[SerializeField]
	private UILabel		_bowLable;
	[SerializeField]
	private UIGrid		_grid;
	[SerializeField]
	private GameObject	_bowsRoot;
	
	private EventDelegate openDelegate;
	private EventDelegate closeDelegate;

	public void Awake()
	{
		InstantiateCloseDelegate();

		UIEventListener.Get(btnWindow).onClick += delegate(GameObject btn)
		{
			Close();
		};
	}

	public void Load(int bowCount)
	{
		// A zero or negative count hides the whole bow block.
		bool bowShow = bowCount > 0;
		_bowsRoot.SetActive(bowShow);
		if(bowShow)
		{
			_bowLable.text = LocaleManager.instance.GetItem("ads-watching-thanks-desc").Replace("{count}", bowCount.ToString());
		}
		Open();
		
		// The popup closes after three seconds unless the button closes it first.
		this.Invoke(3f, this.Close);
	}
		
	private void Open()
	{
		// Without a WindowAnimation component the popup appears with no open animation.
		if (this.GetComponent<WindowAnimation>())
		{
			this.GetComponent<WindowAnimation>().Open(openDelegate);
		}
		
		AudioManager.instance.Play("window_open", false);

		_grid.enabled = false;
		_grid.enabled = true;
	}

	private void Close()
	{
		// A close by the button cancels the timer that would close the window again.
		StopAllCoroutines();
		// Without a close delegate, the object is destroyed at once.
		if (closeDelegate == null)
		{
			this.OnFadeOutComplete();
		}
		this.GetComponent<WindowAnimation>().Close(closeDelegate);
		AudioManager.instance.Play("window_close", false);
	}

	protected void OnFadeOutComplete()
	{
		if (this.gameObject != null)
		{
			Destroy(this.gameObject);
		}
	}

	protected void InstantiateOpenDelegate()
	{
		openDelegate = new EventDelegate(this, "OnOpened");
		openDelegate.oneShot = true;
	}

	protected void InstantiateCloseDelegate()
	{
		// Calls OnFadeOutComplete by name once, when the close animation finishes.
		closeDelegate = new EventDelegate(this, "OnFadeOutComplete");
		closeDelegate.oneShot = true;
	}


}
