/*
 * Maps category names to sprites through a lowercase dictionary built on Awake, pairing
 * categories[i] with icons[i], and normalises a key or theme name before each lookup. Lookups
 * return null when nothing matches.
 */
using UnityEngine;
using Fenlera;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class IconsManager : Singleton<IconsManager> {
	public string[] categories;
	public Sprite[] icons;
	
	private Dictionary<string, Sprite> iconMapping;

	void Awake() {
		CreateMapping();
	}

	public Sprite[] GetIconsForCategory(string themeFullName) {
		// "animals + food" gives two entries, each null when its part has no icon.
		string[] themeParts = themeFullName.Split(new string[]{" + "}, System.StringSplitOptions.None);
		Sprite[] sprites = new Sprite[themeParts.Length];
		for (int i = 0; i < themeParts.Length; i++) {
			sprites[i] = GetIconForCategory(themeParts[i]);
		}
		return sprites;
	}

	public Sprite GetIcon(string key) {
		string baseKey = key.Replace("pack", string.Empty);
		// After the case-sensitive "pack" removal, digits and underscores go too: "Animals_pack2"
		// becomes "animals".
		baseKey = Regex.Replace(baseKey, @"[\d_]", string.Empty);
		baseKey = baseKey.ToLower();
		if (iconMapping.ContainsKey(baseKey)) {
			return iconMapping[baseKey];
		}
		return null;
	}

	public Sprite GetIconForCategory(string themeName) {
		// Only the text before the first underscore counts: "food_3" looks up "food".
		string baseName = themeName.Split(new string[]{"_"}, System.StringSplitOptions.None)[0];
		baseName = baseName.ToLower();
		if (iconMapping.ContainsKey(baseName)) {
			return iconMapping[baseName];
		}
		return null;
	}

	private void CreateMapping() {
		iconMapping = new Dictionary<string, Sprite>();
		for (int i = 0; i < categories.Length; ++i) {
			// Add throws on two categories equal after lowercasing, and icons needs at least as
			// many entries as categories.
			iconMapping.Add(categories[i].ToLower(), icons[i]);
		}
	}
}
