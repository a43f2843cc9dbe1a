using UnityEngine;

/// <summary>
/// A row of InfiniteListPopulatorPF's pool, the horizontal list. It passes its touches to the list,
/// and tells the list when it leaves the panel's clip region so the list can move it to the other
/// end and reload it; Load hands the row's data to loadProcess, which the row's controller sets.
/// </summary>
public class InfiniteItemBehaviorPF : MonoBehaviour
{
	#region Public variables
	public delegate void LoadProcess(object data);
	public LoadProcess loadProcess;

	public InfiniteListPopulatorPF listPopulator;
	/// <summary>
	/// The row's pool slot.
	/// </summary>
	public int itemNumber;
	/// <summary>
	/// The index of the row's data in the list.
	/// </summary>
	public int itemDataIndex;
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

		bool currentVisibility = verifyVisibility();
		if (currentVisibility != isVisible)
		{
			isVisible = currentVisibility;
			if (thisCollider != null)
			{
				thisCollider.enabled = isVisible;
			}
			if (!isVisible)
			{
				listPopulator.StartCoroutine(listPopulator.ItemIsInvisible(itemNumber));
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
	public bool verifyVisibility()
	{
		return InfiniteItemBehavior.IsInClipRegion(panel, transform);
	}
	#endregion
}
