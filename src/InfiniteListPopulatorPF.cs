/*
 * Keeps a horizontal NGUI scroll list, laid out by a UIGrid with UICenterOnChild, over an
 * ArrayList of any length using a fixed pool of 30 reusable rows. InitTableView rebuilds the pool,
 * binds rows to consecutive data items, records each data index against its pool slot in
 * dataTracker, then positions the rows 0.1 s later. ItemIsInvisible is a coroutine: when a row
 * leaves view, rows far on the other side are shifted by the width of the whole pool and rebound
 * to the index poolSize away. Press and click calls from rows go out through the public events.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InfiniteListPopulatorPF : MonoBehaviour
{
	#region Event Handlers
	public delegate void InfiniteItemIsPressed(int itemDataIndex, bool isDown);
	public event InfiniteItemIsPressed InfiniteItemIsPressedEvent;
	public delegate void InfiniteItemIsClicked(int itemDataIndex);
	public event InfiniteItemIsClicked InfiniteItemIsClickedEvent;
	#endregion
	#region Public variables
	#endregion
	#region Private variables
	/// <summary>
	/// Distance between row centres along x; slot i sits at cellWidth/2 + i × cellWidth, so slot 2
	/// is at 750 with the default 300.
	/// </summary>
	[SerializeField] private float cellWidth = 300f;
    /// <summary>
    /// RefreshPool resets this to 30 at every rebuild.
    /// </summary>
    [SerializeField] private int poolSize = 30;

    [SerializeField] private Transform itemPrefab;
	[SerializeField] private UIGrid grid;
	public UIScrollView draggablePanel;
	
	private int startIndex = 0;
	private List<Transform> itemsPool = new List<Transform>();

	private int extraBuffer = 10;

    /// <summary>
    /// Data index → pool slot of the row showing it; this variant keeps no backup copy and has no
    /// Reset.
    /// </summary>
    private Hashtable dataTracker = new Hashtable();

    private ArrayList originalData = new ArrayList();
    private ArrayList dataList = new ArrayList();

    private bool isUpdatingList = false;
	#endregion
	
	public void Load(ArrayList dataList)
	{
		InitTableView(dataList, 0);
	}
	
	#region MonoBehaviour inherited methods

	private void Start ()
	{
		if (itemPrefab == null){
			Debug.LogError("InfiniteListPopulatorPF:: itemPrefab is not assigned");
		}
		else if (itemPrefab.GetComponent<InfiniteItemBehaviorPF>() == null){
			Debug.LogError("InfiniteListPopulatorPF:: itemPrefab is not InfinityItemBehavior");
		}
	}
	#endregion
	
	#region Private methods
    /// <summary>
    /// Takes effect at the next RefreshPool; the checks in Start ran only against the prefab
    /// assigned at startup.
    /// </summary>
    public void SetItemPrefab(Transform item)
    {
        itemPrefab = item;
    }

	private void PopulateListItemWithIndex(Transform item, int dataIndex)
	{
		item.GetComponent<InfiniteItemBehaviorPF>().Load(dataList[dataIndex]);
	}
	#endregion

    public void SetOriginalData(ArrayList inDataList)
    {
        this.originalData = new ArrayList(inDataList);
    }

    public void RefreshTableView()
    {
        InitTableView(originalData, startIndex);
    }
	
	#region Public interface methods
	public void InitTableView(ArrayList inDataList, int inStartIndex) 
	{
		InitTableViewImp(inDataList, inStartIndex);
	}
	
	/// <summary>
	/// Rebuilding the pool destroys the old rows, so the tracker is cleared before new rows are
	/// recorded; binding stops when 30 rows are used or the data ends.
	/// </summary>
	private void InitTableViewImp(ArrayList inDataList, int inStartIndex) 
	{
        this.RefreshPool();
      
        startIndex = inStartIndex;
        dataTracker.Clear();

        originalData = new ArrayList(inDataList);
        dataList = new ArrayList(inDataList);

        int k = 0;
        for (int i = startIndex; i < dataList.Count; i++)
        {
            var item = GetItemFromPool(k);
            if (item != null)
            {
                InitListItemWithIndex(item, i, k);
                k++;
            }
            else
            {
                break;
            }
        }

		// Called by name after 0.1 s, so RepositionList must keep that exact name.
		Invoke ("RepositionList", 0.1f);
	}
	
	/// <summary>
	/// Lays out the grid, turns UICenterOnChild on if it was off, scrolls back to the start, then
	/// places each slot along x itself, replacing the grid's positions.
	/// </summary>
	private void RepositionList()
	{
		grid.Reposition();
        if (!grid.GetComponent<UICenterOnChild>().enabled)
        {
            grid.GetComponent<UICenterOnChild>().enabled = true;
        }
		draggablePanel.SetDragAmount(0f,0f, false);

        for (int i = 0; i < itemsPool.Count; i++)
        {
            var item = itemsPool[i];
            item.localPosition = new Vector3((cellWidth/2) + i * cellWidth, item.localPosition.y, item.localPosition.z);
        }
	}

	/// <summary>
	/// Binds a new row to its data and this populator and records dataIndex → itemNumber; item and
	/// itemsPool[poolIndex] are the same row when called from InitTableViewImp.
	/// </summary>
	private void InitListItemWithIndex(Transform item, int dataIndex, int poolIndex)
	{
		var behavior = item.GetComponent<InfiniteItemBehaviorPF>();
		behavior.itemDataIndex = dataIndex;
		behavior.listPopulator = this;
    behavior.panel = draggablePanel.panel;

		PopulateListItemWithIndex(item, dataIndex);

		var itemB = itemsPool[poolIndex].GetComponent<InfiniteItemBehaviorPF>();
		dataTracker.Add(itemB.itemDataIndex, itemB.itemNumber);
	}

	/// <summary>
	/// Shifts a row by the width of the whole pool, left for a smaller index and right for a larger
	/// one. Example: 30 × 300 = 9000 units.
	/// </summary>
	private void PrepareListItemWithIndex(Transform item, int newIndex, int oldIndex)
	{
        if (newIndex < oldIndex)
        {
            item.localPosition -= new Vector3(poolSize * cellWidth, 0f, 0f);
        }
        else
        {
            item.localPosition += new Vector3(poolSize * cellWidth, 0f, 0f);
        }

		item.GetComponent<InfiniteItemBehaviorPF>().itemDataIndex = newIndex;

		PopulateListItemWithIndex(item, newIndex);

		// The new index inherits the old index's slot and must not already be a key, since
		// Hashtable.Add throws on a duplicate.
		dataTracker.Add(newIndex, (int)dataTracker[oldIndex]);
		dataTracker.Remove(oldIndex);
    }
	#endregion
	
	#region Call back Method

    /// <summary>
    /// As an iterator, this body runs only when the returned IEnumerator is advanced, for example
    /// by StartCoroutine; calling it and discarding the result moves nothing. If a pass is already
    /// flagged, it waits one frame and then carries on with the scan.
    /// </summary>
    public IEnumerator ItemIsInvisible(int itemNumber)
    {

        if(isUpdatingList)
        {
            yield return null;
        }
        else
        {
            isUpdatingList = true;
        }


        // Nothing moves when all data fits in the pool.
        if (dataList.Count > poolSize)
        {

            Transform modifyItem = itemsPool[itemNumber];
            int itemDataIndex = 0;
            itemDataIndex = modifyItem.GetComponent<InfiniteItemBehaviorPF>().itemDataIndex;
            int testDataIndex = 0;

            InfiniteItemBehaviorPF testItem = null;


            // The next index is still visible, so this row has left on the left; hidden rows five
            // or more indices before it move forward by poolSize. Example: items 0–29 bound, row
            // 10 hidden while 11 shows: hidden rows for 5 down to 0 become 35 down to 30.
            if (dataTracker.ContainsKey(itemDataIndex + 1))
            {

                testItem = itemsPool[(int)dataTracker[itemDataIndex + 1]].GetComponent<InfiniteItemBehaviorPF>();

                if (testItem != null && testItem.verifyVisibility())
                {
                    testDataIndex = itemDataIndex - extraBuffer / 2;

                    if (dataTracker.ContainsKey(testDataIndex))
                    {
                        for (int i = testDataIndex; i >= 0; i--)
                        {
                            if (dataTracker.ContainsKey(i))
                            {
                                testItem = itemsPool[(int)dataTracker[i]].GetComponent<InfiniteItemBehaviorPF>();

                                if (testItem != null && !testItem.verifyVisibility())
                                {
                                    modifyItem = itemsPool[(int)dataTracker[i]];

                                    // A row whose target would pass the end of the data stays put.
                                    if (i + poolSize < dataList.Count && i > -1)
                                    {
                                        PrepareListItemWithIndex(modifyItem, i + poolSize, i);
                                    }
                                }
                            }
                            else
                            {
                                break;
                            }

                        }
                    }

                }

            }

            // Mirror case: the previous index is visible, so the row left on the right; hidden
            // rows five or more indices after it move back by poolSize while the target stays at
            // or above 0.
            if (dataTracker.ContainsKey(itemDataIndex - 1))
            {

                testItem = itemsPool[(int)dataTracker[itemDataIndex - 1]].GetComponent<InfiniteItemBehaviorPF>();

                if (testItem != null && testItem.verifyVisibility())
                {
                    testDataIndex = itemDataIndex + extraBuffer / 2;

                    if (dataTracker.ContainsKey(testDataIndex))
                    {
                        for (int i = testDataIndex; i < dataList.Count; i++)
                        {
                            if (dataTracker.ContainsKey(i))
                            {
                                testItem = itemsPool[(int)dataTracker[i]].GetComponent<InfiniteItemBehaviorPF>();

                                if (testItem != null && !testItem.verifyVisibility())
                                {
                                    modifyItem = itemsPool[(int)dataTracker[i]];

                                    if (i - poolSize > -1 && i < dataList.Count)
                                    {
                                        PrepareListItemWithIndex(modifyItem, i - poolSize, i);
                                    }
                                }
                            }
                            else
                            {
                                break;
                            }
                        }
                    }

                }
            }

        }
        // Clears the flag set at the top once the scan finishes.
        isUpdatingList = false;
    }

    public void itemIsPressed(int itemDataIndex, bool isDown)
	{
		if(InfiniteItemIsPressedEvent != null)
		{
			InfiniteItemIsPressedEvent(itemDataIndex, isDown);
		}
	}
	
	public void itemClicked(int itemDataIndex)
	{
		if(InfiniteItemIsClickedEvent != null)
		{
			InfiniteItemIsClickedEvent(itemDataIndex);
		}
	}
    #endregion

    /// <summary>
    /// Activates the returned row; outside 0..poolSize−1 it returns null, which ends the binding
    /// loop.
    /// </summary>
    private Transform GetItemFromPool(int i)
    {
        if (i >= 0 && i < poolSize)
        {
            itemsPool[i].gameObject.SetActive(true);
            return itemsPool[i];
        }

        return null;
    }
	
    /// <summary>
    /// Destroyed rows disappear at the end of the frame. New rows are instantiated inactive,
    /// numbered by slot and parented under the grid, and RepositionList sets their x again.
    /// </summary>
    private void RefreshPool()
    {
        poolSize = 30;

        for (int i = 0; i < itemsPool.Count; i++)
        {
            Destroy(itemsPool[i].gameObject);
        }
        itemsPool.Clear();

        for (int i = 0; i < poolSize; i++)
        {
            var item = Instantiate(itemPrefab);
            item.gameObject.SetActive(false);
            item.GetComponent<InfiniteItemBehaviorPF>().itemNumber = i;
            item.localPosition = new Vector3((cellWidth/2) + i * cellWidth, item.localPosition.y, item.localPosition.z);
            item.parent = grid.transform;
            item.localScale = Vector3.one;

            itemsPool.Add(item);
        }
    }
}
