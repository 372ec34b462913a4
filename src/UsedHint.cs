/*
 * Serializable record of the hints used on one level of a pack in a given language. It keeps both
 * the comma-separated per-word counts and their total.
 */
using System;
using UnityEngine;

[Serializable]
public class UsedHint{
    public int pack;
    public int level;
    public int count;
    public string usedHints;
    public string language;

    public UsedHint() {
    }

    public UsedHint(string language, int pack, int level, int count) {
		this.language = language;
		this.pack = pack;
		this.level = level;
		this.count = count;
		this.usedHints = string.Empty;
    }

	public UsedHint(string language, int pack, int level, string usedHints) {
		this.language = language;
		this.pack = pack;
		this.level = level;
		this.usedHints = usedHints;

				// The total is derived from the string, so "1,0,3" gives 4.
				count = new ParsedUsedHints(usedHints).TotalCount;
    }
}
