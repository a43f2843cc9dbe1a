/*
 * Base for scene behaviours: empty virtual Unity lifecycle hooks that subclasses override, calling
 * base first as MarketScene does.
 */
using UnityEngine;

public class BaseScene : MonoBehaviour
{
	public BaseScene()
	{
	}

	protected virtual void Awake()
	{
	}

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
	}

	protected virtual void OnDestroy()
	{
	}

	protected virtual void UpdateOrientation(ScreenOrientation newOrientation)
	{
	}
}
