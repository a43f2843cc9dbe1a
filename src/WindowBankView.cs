/*
 * Holds one orientation's bank UI parts and creates entries in its grid. AddItem instantiates the
 * item prefab under the grid, initializes it, and returns its button and icon children so the
 * caller can attach click handlers.
 */
using UnityEngine;

public class WindowBankView : MonoBehaviour
{
	[SerializeField]
	public GameObject closeBtn;
    [SerializeField]
    public GameObject freeBtn;
    [SerializeField]
    public UISprite background;

    [SerializeField]
    public UIGrid itemsGrid;

    [SerializeField]
    public UILabel label;

    [SerializeField]
    public UILabel freeMoney;

    public WindowBankItemStruct AddItem(WindowBankItem item)
	{
		GameObject contentPanel = itemsGrid.gameObject;
        GameObject buttonPrefab = PrefabHelper.GetPrefab("Windows/WindowBank/WindowBankItem");

        GameObject windowBankItem = NGUITools.AddChild(contentPanel, buttonPrefab);
		WindowBankItemController controller = windowBankItem.GetComponent<WindowBankItemController>();
		controller.Initialize(item);
		// Children 3 and 2 are taken as button and icon, so this depends on the child order of the
		// item prefab.
		return WindowBankItemStruct.CreateNew(windowBankItem.transform.GetChild(3).gameObject, windowBankItem.transform.GetChild(2).gameObject);
	}
}

/// <summary>
/// Pairs an entry's button and icon so both can get the same click handler.
/// </summary>
public class WindowBankItemStruct
{
	public GameObject button;
	public GameObject icon;

	public static WindowBankItemStruct CreateNew(GameObject button, GameObject icon)
	{
		return new WindowBankItemStruct { button = button, icon = icon };
	}
}
