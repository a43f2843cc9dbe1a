/*
 * Keeps a vertical NGUI scroll list over an ArrayList of any length using a fixed pool of 30
 * reusable row objects. InitTableView rebuilds the pool, binds rows to consecutive data items from
 * a start index, records each data index against its pool slot in dataTracker, and lays the rows
 * out 0.1 s later. Rows report through ItemIsInvisible when they leave view. Rows far on the
 * opposite side are then shifted by the whole pool height and rebound to the index poolSize away.
 * Press and click calls from rows go out through the public events, and Reset with LateReset
 * restore the binding captured at the last rebuild.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InfiniteListPopulator : MonoBehaviour
{
	#region Event Handlers
	public delegate void InfiniteItemIsPressed(int itemDataIndex, bool isDown);
	public event InfiniteItemIsPressed InfiniteItemIsPressedEvent;
	public delegate void InfiniteItemIsClicked(int itemDataIndex);
	public event InfiniteItemIsClicked InfiniteItemIsClickedEvent;
    public delegate void OnReset();
    public OnReset onReset;
    public OnReset onLateReset;
	#endregion
	#region Public variables
	#endregion
	#region Private variables
	/// <summary>
	/// RefreshPool sets this back to 30 at every rebuild, so the serialized value is replaced by
	/// the first InitTableView.
	/// </summary>
	[SerializeField] protected int poolSize = 30;

	[SerializeField] private Transform thisTransform;
	[SerializeField] private Transform itemPrefab;
	[SerializeField] private UIWidgetContainer table; // Used for type check only！ Use UITable or UIGrid
	[SerializeField] protected float cellHeight;		//cell height
	public UIScrollView draggablePanel;
	
	private int startIndex = 0;
	private List<Transform> itemsPool = new List<Transform>();

	/// <summary>
	/// Half of this, 5, is how far from the row that left view the recycling scan starts, so that
	/// many rows stay as a buffer.
	/// </summary>
	private int extraBuffer = 10;

    /// <summary>
    /// Maps a data index to the pool slot (itemNumber) of the row showing it; ItemIsInvisible finds
    /// rows by data index through it, and an index is a key only while some row shows it.
    /// </summary>
    public Hashtable dataTracker = new Hashtable();
    /// <summary>
    /// Filled at the same time as dataTracker during InitListItemWithIndex, and cleared with it.
    /// Reset copies it back into dataTracker.
    /// </summary>
    public Hashtable backupDataTracker = new Hashtable();
    private ArrayList originalData = new ArrayList();
    private ArrayList dataList = new ArrayList();

    private float lastFrameY  = 0f;
	
    /// <summary>
    /// Found or added in Start and handed to every row in InitListItemWithIndex.
    /// </summary>
    private SpringPanel springPanel;

    /// <summary>
    /// Set while ItemIsInvisible moves rows, so a call arriving during that work returns without
    /// doing anything.
    /// </summary>
    private bool isUpdatingList = false;
	#endregion
	
	public void Load(ArrayList dataList)
	{
		InitTableView(dataList, 0);
	}
	
	#region MonoBehaviour inherited methods

	/// <summary>
	/// Prefab problems are only logged and setup goes on; a SpringPanel is ensured on this
	/// GameObject so all rows can share it.
	/// </summary>
	private void Start ()
	{
		if (itemPrefab == null){
			Debug.LogError("InfiniteListPopulator:: itemPrefab is not assigned");
		}
		else if (itemPrefab.GetComponent<InfiniteItemBehavior>() == null){
			Debug.LogError("InfiniteListPopulator:: itemPrefab is not InfinityItemBehavior");
		}

        springPanel = gameObject.GetComponent<SpringPanel>();
        if (springPanel == null)
        {
            springPanel = gameObject.AddComponent<SpringPanel>();
        }
	}
	#endregion
	
	#region Private methods

	private void PopulateListItemWithIndex(Transform item, int dataIndex)
	{
		item.GetComponent<InfiniteItemBehavior>().Load(dataList[dataIndex]);
	}
	#endregion

    /// <summary>
    /// Only stores a copy; nothing changes on screen until RefreshTableView rebuilds from it at the
    /// current startIndex.
    /// </summary>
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
	
	private void InitTableViewImp(ArrayList inDataList, int inStartIndex) 
	{
        // Every row is destroyed and recreated first, so the trackers and late-reset handlers are
        // cleared next, since they refer to rows that no longer exist.
        this.RefreshPool();

        startIndex = inStartIndex;
        dataTracker.Clear();
        backupDataTracker.Clear();
        // The destroyed rows' handlers go with them.
        onLateReset = null;

        // Copies, so later changes to the caller's list do not reach the rows; rows are bound from
        // dataList.
        originalData = new ArrayList(inDataList);
        dataList = new ArrayList(inDataList);

        // Binds slot k to data item startIndex + k until the pool or the data runs out. Example:
        // 100 items from 0 fill slots 0–29 with items 0–29; 10 items fill slots 0–9 and leave
        // slots 10–29 inactive.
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
	/// Lets the UITable or UIGrid lay out, scrolls back to the start, then overwrites each row's
	/// local position from CalculateItemPosition, so the final placement comes from this class
	/// rather than from the layout component.
	/// </summary>
	private void RepositionList()
	{
        if (table is UITable)
        {
            UITable t = (UITable)table;
            t.Reposition();
        }
        else if (table is UIGrid)
        {
            UIGrid g = (UIGrid)table;
            g.Reposition();
        }
        else
        {
            throw new System.ArgumentException("table must be UITable or UIGrid");
        }

		draggablePanel.SetDragAmount(0f,0f, false);

        for (int i = 0; i < itemsPool.Count; i++)
        {
            var item = itemsPool[i];
            item.localPosition = CalculateItemPosition(item, i);
        }
	}

	/// <summary>
	/// Binds a fresh row to its data and to this populator, records it in both trackers and
	/// subscribes its LateReset to onLateReset.
	/// </summary>
	private void InitListItemWithIndex(Transform item, int dataIndex, int poolIndex)
	{
		var behavior = item.GetComponent<InfiniteItemBehavior>();
		behavior.itemDataIndex = dataIndex;
		behavior.listPopulator = this;
        behavior.springPanel = springPanel;
        behavior.panel = draggablePanel.panel;

		PopulateListItemWithIndex(item, dataIndex);

		// Same row as item when called from InitTableViewImp, since it came from
		// GetItemFromPool(poolIndex); each data index is added once per rebuild, as Hashtable.Add
		// throws on an existing key.
		var itemB = itemsPool[poolIndex].GetComponent<InfiniteItemBehavior>();
		dataTracker.Add(itemB.itemDataIndex, itemB.itemNumber);

        backupDataTracker.Add(itemB.itemDataIndex, itemB.itemNumber);
        onLateReset += behavior.LateReset;
	}

	private void PrepareListItemWithIndex(Transform item, int newIndex, int oldIndex)
	{
        // Rows run downward with more negative y, so a smaller index moves the row up by the pool
        // height and a larger one moves it down. Example: cellHeight 100 and pool 30 shift by
        // 3000, so slot 10 at y −1050 rebound to index 40 goes to −4050.
        if (newIndex < oldIndex)
        {
            item.localPosition += CalculatePoolBoundPosition();
        }
        else
        {
            item.localPosition -= CalculatePoolBoundPosition();
        }

		item.GetComponent<InfiniteItemBehavior>().itemDataIndex = newIndex;

		PopulateListItemWithIndex(item, newIndex);

		// The new index takes over the old index's slot, so newIndex must not already be a key.
		// backupDataTracker is left unchanged and keeps the layout Reset returns to.
		dataTracker.Add(newIndex, (int)dataTracker[oldIndex]);
		dataTracker.Remove(oldIndex);

      
    }
	#endregion
	
	#region Call back Method

    /// <summary>
    /// Called with the pool slot of a row that left view; rows only move when there is more data
    /// than rows.
    /// </summary>
    public void ItemIsInvisible(int itemNumber)
    {

        if(isUpdatingList)
        {
            return;
        }
        else
        {
            isUpdatingList = true;
        }


        if (dataList.Count > poolSize)
        {

            Transform modifyItem = itemsPool[itemNumber];
            int itemDataIndex = 0;
            itemDataIndex = modifyItem.GetComponent<InfiniteItemBehavior>().itemDataIndex;
            int testDataIndex = 0;

            InfiniteItemBehavior testItem = null;


            // If the next index is still visible, this row left over the top, so hidden rows five
            // or more indices before it are recycled to the bottom. Example: items 0–29 bound, row
            // 10 hidden while 11 shows: the scan runs i = 5 down to 0, and each hidden row moves
            // to i + 30, giving 35 down to 30.
            if (dataTracker.ContainsKey(itemDataIndex + 1))
            {

                testItem = itemsPool[(int)dataTracker[itemDataIndex + 1]].GetComponent<InfiniteItemBehavior>();

                if (testItem != null && testItem.VerifyVisibility())
                {
                    testDataIndex = itemDataIndex - extraBuffer / 2;

                    if (dataTracker.ContainsKey(testDataIndex))
                    {
                        // The walk stops at the first index that has no row.
                        for (int i = testDataIndex; i >= 0; i--)
                        {
                            if (dataTracker.ContainsKey(i))
                            {
                                testItem = itemsPool[(int)dataTracker[i]].GetComponent<InfiniteItemBehavior>();

                                if (testItem != null && !testItem.VerifyVisibility())
                                {
                                    modifyItem = itemsPool[(int)dataTracker[i]];

                                    // A row whose target index would pass the end of the data
                                    // stays where it is.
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

            // Mirror case: the previous index is visible, so this row left over the bottom; hidden
            // rows five or more indices after it move back by poolSize while the target stays at
            // or above 0.
            if (dataTracker.ContainsKey(itemDataIndex - 1))
            {

                testItem = itemsPool[(int)dataTracker[itemDataIndex - 1]].GetComponent<InfiniteItemBehavior>();

                if (testItem != null && testItem.VerifyVisibility())
                {
                    testDataIndex = itemDataIndex + extraBuffer / 2;

                    if (dataTracker.ContainsKey(testDataIndex))
                    {
                        for (int i = testDataIndex; i < dataList.Count; i++)
                        {
                            if (dataTracker.ContainsKey(i))
                            {
                                testItem = itemsPool[(int)dataTracker[i]].GetComponent<InfiniteItemBehavior>();

                                if (testItem != null && !testItem.VerifyVisibility())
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
      
        isUpdatingList = false;
    }

    /// <summary>
    /// Forwards a row's press state to subscribers; with none attached nothing happens.
    /// </summary>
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
    /// Activates the row as a side effect; any index outside 0..poolSize−1 gives null, which ends
    /// the binding loop in InitTableViewImp.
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
    /// Destroy takes effect at the end of the frame, while the list is emptied at once. New rows
    /// start inactive and take their slot number as itemNumber; the local position set here comes
    /// before parenting and is later overwritten by RepositionList.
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
            item.GetComponent<InfiniteItemBehavior>().itemNumber = i;
            item.localPosition = CalculateItemPosition(item, i);
            item.parent = table.transform;
            item.localScale = Vector3.one;

            itemsPool.Add(item);
        }
    }

    /// <summary>
    /// Restores the data-index-to-slot map captured at the last rebuild, then resets each row with
    /// its slot number and loads data item i into slot i when that item exists; slots past the data
    /// keep their content.
    /// </summary>
    public void Reset()
    {
        dataTracker = new Hashtable(backupDataTracker);

        for (int i = 0; i < itemsPool.Count; i++)
        {
            var item = itemsPool[i];
            var itemBehavior = item.GetComponent<InfiniteItemBehavior>();
            itemBehavior.Reset(i);

            if (dataList.Count > i)
            {
                itemBehavior.Load(dataList[i]);
            }
        }
    }

    /// <summary>
    /// Runs the LateReset of every row subscribed during the last rebuild.
    /// </summary>
    public void LateReset()
    {
        if (onLateReset != null)
        {
            onLateReset();
        }
    }

    /// <summary>
    /// Slot centres step down from the top: y = −(cellHeight/2 + i × cellHeight). Example:
    /// cellHeight 100 puts slot 0 at −50 and slot 2 at −250; x and z are kept, and subclasses may
    /// override.
    /// </summary>
    protected virtual Vector3 CalculateItemPosition(Transform item, int poolNumber)
    {
      return new Vector3(item.localPosition.x, -((cellHeight/2) + poolNumber * cellHeight), item.localPosition.z);
    }

    /// <summary>
    /// Height of the whole pool, the distance a recycled row jumps: 30 × 100 = 3000 for cellHeight
    /// 100.
    /// </summary>
    protected virtual Vector3 CalculatePoolBoundPosition()
    {
        return new Vector3(0f, poolSize * cellHeight, 0f);
    }
}
