using UnityEngine;

/// <summary>
/// The tutorial's dark curtain with a highlighted hole over one spot of the map (the current
/// level's pillow). While it is up (IsActive) or the tutorial holds the lock (IsLock), only the
/// highlighted spot reacts and the UI camera takes input from the Windows layer only.
/// </summary>
public class HiderWithHighlightedAreaManager : MonoBehaviour
{
	/// <summary>
	/// Kept inactive; its child "Highlight" marks the hole.
	/// </summary>
	[SerializeField]
	private GameObject hiderPrefab;

	private GameObject hider;

	public static HiderWithHighlightedAreaManager Instance { get; private set; }

	/// <summary>
	/// Set by the tutorial on the map; the input restrictions come back after every window closes
	/// while it is set.
	/// </summary>
	public bool IsLock { get; set; }

	public bool IsActive
	{
		get { return hider != null; }
	}

	private void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Shows the curtain with its hole at worldPosition, or moves the hole of the curtain already
	/// shown.
	/// </summary>
	public void Show(Vector3 worldPosition)
	{
		if (hider == null)
		{
			GameObject UIPanel = GameObject.FindGameObjectWithTag("MainUI");
			hider = PrefabHelper.InstantiatePrefab(hiderPrefab, UIPanel.transform.Find("Panel").gameObject, true);
		}

		hider.transform.Find("Highlight").position = worldPosition;

		SetInputRestrictions();
	}

	public void Remove()
	{
		if (hider != null)
		{
			Destroy(hider);
			hider = null;
		}

		RemoveInputRestrictions();
	}

	/// <summary>
	/// Hides the curtain for a while (a window over the map) without dropping it.
	/// </summary>
	public void HideOnAWhile()
	{
		if (hider != null)
		{
			hider.SetActive(false);
		}
	}

	public void ShowAfterHide()
	{
		if (hider != null)
		{
			hider.SetActive(true);
		}
	}

	public void SetInputRestrictions()
	{
		WindowsManager.instance.LockForLayers(new string[] { "Windows" });
	}

	public void RemoveInputRestrictions()
	{
		WindowsManager.instance.LockForLayers(new string[] { "UI" });
	}
}
