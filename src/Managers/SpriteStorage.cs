using System.Collections.Generic;
using RSG;
using UnityEngine;

/// <summary>
/// The game's sprites, by name: every Sprite under Resources/Sprites. A name without art gets a
/// blank sprite of that name, the placeholder art.
/// </summary>
public class SpriteStorage
{
	readonly Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();

	public IPromise Initialize()
	{
		foreach (var sprite in Resources.LoadAll<Sprite>("Sprites"))
		{
			_sprites[sprite.name] = sprite;
		}
		return Promise.Resolved();
	}

	public Sprite Get(string name)
	{
		Sprite sprite;
		if (!_sprites.TryGetValue(name, out sprite))
		{
			_sprites[name] = sprite = new Sprite { name = name };
		}
		return sprite;
	}
}
