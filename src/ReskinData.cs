/*
 * Swaps a sprite for the same-named entry in sprites, using a name index built on first lookup.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ReskinData : ScriptableObject {
	public List<Sprite> sprites;

	private Dictionary<string, int> table;

	public Sprite GetReskinedSprite(Sprite s) {
		if (table == null) {
			CreateTable();
		}
		return sprites[table[s.name]];
	}

	private void CreateTable() {
		table = new Dictionary<string, int>(sprites.Count);
		for (int i = 0; i < sprites.Count; i++) {
			// Duplicate names keep their first index; an unknown name throws at lookup.
			if (!table.ContainsKey(sprites[i].name))
				table.Add(sprites[i].name, i);
		}

	}
}
