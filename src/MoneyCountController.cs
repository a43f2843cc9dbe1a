/*
 * Shows the player's money balance. The label is set once in Start; nothing else here calls
 * RefreshMoneyCountLabel, so later balance changes are not shown.
 */
using UnityEngine;

public class MoneyCountController : MonoBehaviour
{
	[SerializeField]
	private UILabel moneyCount;

	private void Start()
	{
		RefreshMoneyCountLabel();
	}

	private void RefreshMoneyCountLabel()
	{
		CurrencyLibItem item = CurrencyLibrary.instance.GetItem(Currency.Money);
		int count = UserData.instance.money.GetCount(item);
		moneyCount.text = count.ToString();
	}
}
