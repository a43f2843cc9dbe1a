/*
 * Component exposing a MarketLibItem through a publicly readable, privately settable data
 * property.
 */
using UnityEngine;

public class MarketItemController : MonoBehaviour
{
	public MarketLibItem data
	{
		get;
		private set;
	}

	public void Load(MarketLibItem data)
	{
	}
}
