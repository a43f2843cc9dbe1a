using UnityEngine;

/// <summary>
/// A row of InfiniteListPopulator's pool. It passes its touches to the list, and tells the list
/// when it leaves the panel's clip region so the list can move it to the other end and reload it;
/// Load hands the row's data to loadProcess, which the row's controller sets.
/// </summary>
public class InfiniteItemBehavior : MonoBehaviour
{
	#region Public variables
	public delegate void LoadProcess(object data);
	/// <summary>
	/// The row controller's loader: assigned by the older rows, added to by TabFriends rows.
	/// </summary>
	public LoadProcess loadProcess;

	public InfiniteListPopulator listPopulator;
	/// <summary>
	/// The row's pool slot.
	/// </summary>
	public int itemNumber;
	/// <summary>
	/// The index of the row's data in the list.
	/// </summary>
	public int itemDataIndex;
	public SpringPanel springPanel;
	public UIPanel panel;
	#endregion

	#region Private variables
	private bool isVisible = true;
	private Collider thisCollider;
	#endregion

	#region MonoBehaviour inherited methods
	private void Awake()
	{
		thisCollider = GetComponent<Collider>();
	}

	private void Update()
	{
		if (listPopulator == null || panel == null)
		{
			return;
		}

		bool currentVisibility = VerifyVisibility();
		if (currentVisibility != isVisible)
		{
			isVisible = currentVisibility;
			if (thisCollider != null)
			{
				thisCollider.enabled = isVisible;
			}
			if (!isVisible)
			{
				listPopulator.ItemIsInvisible(itemNumber);
			}
		}
	}

	private void OnClick()
	{
		listPopulator.itemClicked(itemDataIndex);
	}

	private void OnPress(bool isDown)
	{
		listPopulator.itemIsPressed(itemDataIndex, isDown);
	}
	#endregion

	#region Methods
	public void Load(object data)
	{
		if (loadProcess != null)
		{
			loadProcess(data);
		}
	}

	/// <summary>
	/// Whether any part of the row is inside the panel's clip region.
	/// </summary>
	public bool VerifyVisibility()
	{
		return IsInClipRegion(panel, transform);
	}

	/// <summary>
	/// Whether any part of the item is inside the panel's clip region (the rows of both lists).
	/// </summary>
	public static bool IsInClipRegion(UIPanel panel, Transform item)
	{
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(panel.transform, item);
		Vector4 clip = panel.finalClipRegion;
		return bounds.max.x >= clip.x - clip.z / 2 && bounds.min.x <= clip.x + clip.z / 2
			&& bounds.max.y >= clip.y - clip.w / 2 && bounds.min.y <= clip.y + clip.w / 2;
	}

	/// <summary>
	/// After the list's Reset the row in pool slot i shows data row i again.
	/// </summary>
	public void Reset(int index)
	{
		itemDataIndex = index;
		isVisible = true;
		if (thisCollider != null)
		{
			thisCollider.enabled = true;
		}
	}

	/// <summary>
	/// Once the list is back at its start, the row's visibility is taken as it is now.
	/// </summary>
	public void LateReset()
	{
		isVisible = VerifyVisibility();
		if (thisCollider != null)
		{
			thisCollider.enabled = isVisible;
		}
	}
	#endregion
}
