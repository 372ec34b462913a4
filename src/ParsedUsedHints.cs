/*
 * Parses and re-encodes a comma-separated list of per-word hint counts, for example "1,,3" becomes
 * 1, 0, 3. It supports lookups, growing updates, element-wise merges and totals.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ParsedUsedHints{
    	List<int> usedHints = new List<int>();

    	public ParsedUsedHints(string usedHintsString) { 
		foreach (string s in usedHintsString.Split(',')) {
	   		// An empty entry counts as 0, so an empty input gives one word with no hints. A
	   		// non-numeric entry throws from Convert.ToInt32.
	   		if (s == string.Empty) {
			    usedHints.Add(0);
			} else {
			    usedHints.Add(Convert.ToInt32(s));
			}
    		}
    	}

    	public int WordCount {
		get {
	    		return usedHints.Count;
		}
    	}

    	public int TotalCount {
		get {
			int count = 0;
			foreach (var hintCount in usedHints) {
	    			count += hintCount;
			}
			return count;
		}
    	}

    	public int GetHintsForWordIndex(int index) {
		if (index > usedHints.Count - 1) return 0;
		return usedHints[index];
    	}

    	public ParsedUsedHints SetHintsForWordIndex(int index, int value) {
		MakeIndexSafe(index);
		usedHints[index] = value;
		return this;
    	}

    	void MakeIndexSafe(int index) {
		// Pads with zeros up to the index. With 2 entries and index 4, it adds three, leaving 5.
		for (int i = usedHints.Count; index >= i; i++) {
	    	usedHints.Add(0);
		}
    	}

    	public ParsedUsedHints Merge(ParsedUsedHints hints) {
		for (int i = 0; i < hints.usedHints.Count; i++) {
	    		MakeIndexSafe(i);
	    		// Keeps the larger count per word. Merging 1,4 into 2,0,5 gives 2,4,5.
	    		usedHints[i] = Mathf.Max(usedHints[i], hints.usedHints[i]);
		}
		return this;
    	}

    	public override string ToString () {
		string encodedString = string.Empty;
		foreach (var hintCount in usedHints) {
		    encodedString += hintCount.ToString() + ",";
		}
		return encodedString.TrimEnd(',');
    	}
}
