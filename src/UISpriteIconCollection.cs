using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The icons of the ships and module kinds, by name. The game's art is not part of this build, so
/// each name gets a blank sprite of that name, made on first use and kept.
/// </summary>
public class UISpriteIconCollection : MonoBehaviour {
	public static UISpriteIconCollection Instance { get; private set; }

	private Dictionary<string, Sprite> m_sprites = new Dictionary<string, Sprite>();

	public void Awake() {
		Instance = this;
	}

	public Sprite GetShipSprite(string shipName) {
		return GetSprite(shipName);
	}

	public Sprite GetSprite(string spriteName) {
		Sprite sprite;
		if (!m_sprites.TryGetValue(spriteName, out sprite)) {
			sprite = new Sprite();
			sprite.name = spriteName;
			m_sprites[spriteName] = sprite;
		}
		return sprite;
	}
}
