/*
 * A process-wide cache of sprites by name, filled from Resources with whole atlases or single
 * sprites. The first sprite stored under a name wins, and later sprites with the same name are
 * ignored. ClearAll empties both the cache and the record of loaded atlases, so atlases can be
 * loaded again.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteLibrary
{
	private static Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();

	private static List<string> _addedAtlases = new List<string>();

	public static void AddAtlas(string atlasPath)
	{
		if (_addedAtlases.Contains(atlasPath))
		{
			return;
		}
		// The atlas is marked as added before it loads, so a path that yields nothing is not tried
		// again until ClearAll.
		_addedAtlases.Add(atlasPath);
		Sprite[] atlasSprites = Resources.LoadAll<Sprite>(atlasPath);
		if (atlasSprites == null)
		{
			return;
		}
		foreach (Sprite sprite in atlasSprites)
		{
			AddSprite(sprite);
		}
	}

	public static void AddSprite(string spritePath)
	{
		Sprite sprite = Resources.Load<Sprite>(spritePath);
		AddSprite(sprite);
	}

	public static void AddSprite(Sprite sprite)
	{
		if (null == sprite)
		{
			return;
		}
		if (_sprites.ContainsKey(sprite.name))
		{
			return;
		}
		_sprites.Add(sprite.name, sprite);
	}

	public static Sprite TryGetSprite(string spriteName)
	{
		Sprite result = null;
		_sprites.TryGetValue(spriteName, out result);
		return result;
	}

	public static void ClearAll()
	{
		_sprites.Clear();
		_addedAtlases.Clear();
	}
}
