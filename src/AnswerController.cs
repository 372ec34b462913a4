/*
 * Lays out a level's answer words as rows of pooled letter tiles and tracks guessing and hinting
 * per word. Init fills the words list and wordDataList in the same order, and creates the
 * wordCompleted, wordCounted and wordHints arrays. As a result, one word index addresses all five
 * of these, and Init must run before any other method. HasWord counts correct guesses toward
 * HasCompletedLevel. UseHint, UseHints and DisplayDiscoveredWord reveal tiles through
 * AnswerTileController.
 */
using System;
using UnityEngine;
using PathologicalGames;
using System.Collections.Generic;
using Fenlera;
using Cupboard;
using UnityEngine.UI;

public class AnswerController : MonoBehaviour {

	public bool nightMode;

	[Tooltip("The transform to attach the answer tiles to.")]
	[SerializeField]
	private Transform tileParent;
	public GameObject tileLetterPrefab;

	public float rowPadding	= 3;
	public float tilePadding;
	[HideInInspector]
	public bool showDiscoveredWords	= true;

	private GameObject[,] answerTiles;

	List<string> words;

	/// <summary>
	/// Per-word record of its letter tiles: a list in index order for hints, and a letter-keyed map
	/// that hands each tile out once.
	/// </summary>
	private class WordData{
		public WordData(string word){
			this.word = word;
			letterTransforms = new Dictionary<string, Transform>();
			transforms = new List<Transform>();
		}

		public bool isWord(string word){
			return this.word.CompareTo(word)==0;
		}

		public Transform GetLetterTransformAtIndex(int index){
			if(index < transforms.Count){
				return transforms[index];
			}
			return null;
		}

		string word;
		Dictionary<string, Transform> letterTransforms;
		List<Transform> transforms;

		/// <summary>
		/// Repeated letters get doubled keys, so the first A is stored as "A", the second as "AA"
		/// and the third as "AAAA". Insert at indexInWord acts as an append because Init calls this
		/// in index order.
		/// </summary>
		public void SetLetterTransform(int indexInWord, string letter, Transform transform){
			while(letterTransforms.ContainsKey(letter)){
				letter += letter;
			}

			transform.name = indexInWord.ToString();
			letterTransforms.Add(letter, transform);
			transforms.Insert(indexInWord, transform);
		}
		public Transform GetTransformForLetter(string letter){
			// Uses the same doubling as SetLetterTransform and removes the key it finds, so
			// successive calls for A return the first, second and third A tile. If no key matches
			// after five doublings, the dictionary indexer throws KeyNotFoundException.
			int safetyCounter = 5;
			while(!letterTransforms.ContainsKey(letter) &&
				safetyCounter > 0){
				letter += letter;
				safetyCounter--;
			}
			Transform res = letterTransforms[letter];
			letterTransforms.Remove(letter);
			return res;
		}
	}
	List<WordData> wordDataList;

	/// <summary>
	/// wordsCompleted counts words credited through HasWord. wordCompleted marks words that were
	/// solved or displayed, wordCounted marks words already credited, and wordHints holds each
	/// word's revealed-letter count.
	/// </summary>
	int wordsCompleted;
	bool[] wordCompleted;
	bool[] wordCounted;
	int[] wordHints;
	int longestWordLength;
	int hintsUsed;

	public int WordCount{
		get{
			return words.Count;
		}
	}

	public int WordsToComplete{
		get{
			return words.Count - wordsCompleted;
		}
	}

	/// <summary>
	/// inits the answer controller based on the words given in the level and size of the screen.
	/// </summary>
	/// <param name="level"></param>
	public void Init(Level level){
		var wordsArr = level.Words.ToStringArray();
		wordsCompleted	= 0;
		wordCompleted	= new bool[wordsArr.Length];
		wordCounted		= new bool[wordsArr.Length];
		wordHints		= new int[wordsArr.Length];

		// The available width and height are measured from this object's own RectTransform.
		var backgroundRectTransform = (RectTransform)transform;
		var backgroundSize = backgroundRectTransform.GetRealSizeForRectTransform();

		var maxWidth = backgroundSize.x;
		var maxHeight = backgroundSize.y;

		float squareWidth = maxWidth / 11f;
		//find measurements for squares
		words = new List<string>(wordsArr);

		hintsUsed = 0;

		wordDataList = new List<WordData>();

		//if the word needs to be uppercase switch this bool
		bool uppercaseWord = Singleton<Localization>.Instance.language.value != "el";


		longestWordLength = 0;
		for (int i = 0; i < wordsArr.Length; i++) {

			longestWordLength = Mathf.Max(longestWordLength, wordsArr[i].Length);
		}

		int rows = 1;

		float squareSize = squareWidth;

		// Tiles allowed per row when there are one to five rows, indexed by rows - 1.
		int[] tileCounts = {11, 12, 15, 18, 20};

		List<string>[] wordsMapped;

		int rowLength	= 0;

		// Tries one row first and adds rows until the layout fits. For example, CAT, HOUSE and
		// TREE on one row (11 slots) give the text "CAT HOUSE TREE", 14 characters, which is too
		// long. On two rows (12 slots), TREE wraps because 10 + 4 > 12, leaving rows of 9 and 4
		// characters, and the loop stops at 2 rows.
		do {
			//check how many characters exist
			int characterCount = 0;
			int maxCharacterCount = 0;

			squareWidth = maxWidth / tileCounts[rows-1];
			// The tile size is limited both by row slots and by the height the rows share after
			// the gaps between them. For example, maxWidth 330, maxHeight 100, 2 rows and padding
			// 3 give min(330 / 12 = 27.5, (100 - 3) / 2 = 48.5) = 27.5.
			squareSize = Mathf.Min(squareWidth, (maxHeight - (rows - 1) * rowPadding) / rows);

			wordsMapped = new List<string>[rows];
			for (int i = 0; i < rows; i++) {
				wordsMapped [i] = new List<string> ();
			}

			int[] wordsLength	= new int[wordsArr.Length];
			for (int i = 0; i < wordsArr.Length; i++) {
				characterCount	+= wordsArr[i].Length;
				wordsLength[i]		= wordsArr[i].Length;
				maxCharacterCount	= Mathf.Max(maxCharacterCount, wordsArr[i].Length);
			}

			int currentRow = 0;
			int curWidth = 0;
			rowLength = tileCounts[rows-1];



			// Greedy wrapping: a word moves down when it would pass rowLength, except on the last
			// row, which takes every remaining word. Each word reserves one extra slot for the
			// space after it.
			for (int i = 0; i < wordsArr.Length; i++) {
				// Next line
				if (curWidth + wordsLength [i] > rowLength && currentRow < (rows - 1)) {
					currentRow++;
					curWidth = 0;
				}

				wordsMapped [currentRow].Add (wordsArr [i]);
				curWidth += wordsLength [i] + 1; // +1 for empty space
			}

			// Check so that all rows have words on them.
			bool tooManyLetters = false;
			bool lastRowIsEmpty = false;
			for (int i = 0; i < wordsMapped.Length; i++) {
				var rowWords = wordsMapped [i];
				var rowText =String.Join (" ", rowWords.ToArray ());

				// The row's joined text, spaces included, must fit in rowLength. Any row that
				// overflows forces another pass with one more row.
				if (rowText.Length > rowLength) {
					tooManyLetters = true;
					break;
				} 

				/// check if last row does not contain any words, then
				if (i == wordsMapped.Length - 1) {
					lastRowIsEmpty =  rowText.Length == 0;
				} 
			}
				
			//if no row has too many letters, break
			if(!tooManyLetters){
				// An empty last row drops out of the row count used for vertical placement,
				// although wordsMapped still holds its empty list.
				if (lastRowIsEmpty) {
					rows--;
				}
				break;
			}
			// if so, increase row count and try again
			else {
				rows++;
			}

		} while ( rows <= 5 );

		// Since we have figured out how many rows and the row width, now we can draw the tiles.

		//Remove spawned tiles
		RemoveOldTiles();
		float rowHeight = squareSize + rowPadding;
		// The block height is rows * rowHeight minus the trailing gap. For example, with maxHeight
		// 100, squareSize 27.5 and padding 3, two rows give 2 * 30.5 - 3 = 58, so posY = (100 -
		// 58) * -0.5 - 13.75 = -34.75.
		float posY = (maxHeight - (rowHeight * rows - rowPadding)) * -.5f - squareSize * .5f;

		// start drawing the actual tiles depending on the word mapping list

		float widthPadding = tilePadding / rows;
		// widthPadding is tilePadding divided by the row count, so the gaps between letters shrink
		// as rows are added.
		foreach (var row in wordsMapped) {
			int rowTextLength= String.Join (" ", row.ToArray ()).Length ;
			// Each character slot, spaces included, takes squareSize + widthPadding. For example,
			// "CAT HOUSE" (9 slots) at 27.5 with no padding in width 330 gives (330 - 247.5) / 2 =
			// 41.25, plus 13.75 = 55.
			float posX = (maxWidth - (rowTextLength*(squareSize + widthPadding))) * .5f;

			posX += squareSize * .5f; //centering the tiles made

			foreach (var word in row) {
				// The word is stored with the same casing as its tiles, so callers of
				// GetAnswerTileTransform must pass the uppercased form when uppercasing applies.
				var data = new WordData((uppercaseWord) ? word.ToUpper() : word);

				for (int i = 0; i < word.Length; i++)
				{
					var pos = new Vector3 (posX, posY, 0);

					var tileClone = PoolManager.Pools["Tiles"].Spawn(tileLetterPrefab).gameObject;
					var answerTileController = tileClone.GetComponent<AnswerTileController>();
					var tileRectTransform = (RectTransform)tileClone.transform;
					tileRectTransform.SetParent(tileParent, false);
					tileRectTransform.localPosition = pos;
					// The scale is squareSize / 100, so a square size of 27.5 gives 0.275.
					tileRectTransform.localScale = new Vector3 (squareSize *.01f, squareSize*.01f, 1f);

					var letterString = word.Substring(i, 1);
					letterString = (uppercaseWord) ? letterString.ToUpper() : letterString;
					posX += squareSize + widthPadding;

					answerTileController.SetText(letterString);
					answerTileController.ApplyTheme(level.IsChallenge() ? 
						Singleton<CampaignManager>.Instance.CampaignTheme() : Singleton<CampaignManager>.Instance.DefaultTheme());

					data.SetLetterTransform(i, letterString, tileRectTransform);
				}
				// The space between words is one square wide, with no widthPadding.
				posX += squareSize;
				wordDataList.Add(data);
			}
			posY -= rowHeight;
		}
	}

	/// <summary>
	/// Replaces the word's revealed count with hintCount, while hintsUsed grows by hintCount. It
	/// then reveals letters 0 to hintCount - 1. For example, with 4 words, wordIndex 1 and
	/// hintCount 2, the delays are 0.5 and 0.75. It logs and stops at the first missing tile.
	/// </summary>
	public void UseHints(int wordIndex, int hintCount){
		hintsUsed += hintCount;
		wordHints[wordIndex] = hintCount;

		float hintFadeDelay = (1f + wordIndex) / wordHints.Length;
		for (int i = 0; i < hintCount; i++) {
			Transform tile = wordDataList [wordIndex].GetLetterTransformAtIndex (i);
			if (tile == null) {
				UnityEngine.Debug.LogException (new MissingComponentException (string.Format ("Failed to load tile for hint. Word: {0}, WordIndex: {1}, HintCount: {2}", wordDataList[wordIndex].ToString (), wordIndex, hintCount)));
				return;
			}

			float delay = hintFadeDelay + i / (float)hintCount * .5f;
			ShowAnswerHintTile (tile, delay);
		}
	}

	/// <summary>
	/// Marks the word completed but not counted, so HasWord can still credit it once. It reveals
	/// every letter with the same staggered delays and stops quietly at the first missing tile.
	/// </summary>
	public void DisplayDiscoveredWord(int wordIndex)
	{
		if ( wordIndex < 0 || words.Count <= wordIndex || wordCompleted.Length <= wordIndex || wordDataList.Count <= wordIndex )
		{
			Debug.LogError("Tried to display discovered word with out of bound index");
			return;
		}
		float hintFadeDelay = (1f + wordIndex) / wordHints.Length;
		wordCompleted[wordIndex] = true;

		int wordLength = words[wordIndex].Length;

		for (int i = 0; i < wordLength; i++)
		{
			Transform tile = wordDataList [wordIndex].GetLetterTransformAtIndex (i);
			if (tile == null) {
				return;
			}

			float delay = hintFadeDelay + i / (float)wordLength * .5f;
			ShowAnswerHintTile (tile, delay);
		}
	}

	public void RemoveOldTiles()
	{
		List<GameObject> tilesToRemove = new List<GameObject>();
		// Children are collected first and despawned in a second pass. Only tiles the pool reports
		// as spawned are despawned.
		foreach(Transform child in tileParent)
		{
			tilesToRemove.Add(child.gameObject);
		}
		var pool = PoolManager.Pools["Tiles"];
		foreach(GameObject tileToRemove in tilesToRemove)
		{
			if(pool.IsSpawned(tileToRemove.transform))
				pool.Despawn(tileToRemove.transform);
		}
	}


	/// <summary>
	/// Picks the unfinished word with the fewest revealed letters, taking the lowest index on ties,
	/// and reveals the letter at that count. For example, wordHints {2, 1, 1} picks word 1 and
	/// reveals its second letter. A missing tile still uses up the hint and the search repeats.
	/// Returns -1 when every word is completed or fully revealed.
	/// </summary>
	public int UseHint(){
		Transform tile = null;
		int wordIndex = -1;
		while(tile == null){
			// find unsolved word with fewest letter showing
			wordIndex = -1;
			int hints = int.MaxValue;
			for (int i = 0; i < words.Count; i++) {
				if(!wordCompleted[i] && wordHints[i] < words[i].Length && wordHints[i] < hints){
					wordIndex = i;
					hints = wordHints[i];
				}
			}
			// if found, find accompanying tile
			if(wordIndex >= 0){
				tile = wordDataList[wordIndex].GetLetterTransformAtIndex (hints);
				// increment hint show on word mapping
				wordHints[wordIndex]++;
				hintsUsed++;
			}
			else{
				return -1;
			}
		}
		ShowAnswerHintTile (tile);

		return wordIndex;
	}

	void ShowAnswerHintTile(Transform tile, float delay = 0f)
	{
		tile.GetComponent<AnswerTileController>().ShowAnswerHintTile(delay);
	}

	public bool HasWord (string guessedWord)
	{
		// When discovered words are shown, a shown word still counts once when it is guessed.
		int wordIndex = 0;
		// Matches ignore case. Only the first match that is not yet credited returns true, so a
		// duplicate word needs a second guess. Without showDiscoveredWords, a word already marked
		// completed returns false.
		foreach (var word in words) {
			if(word.Equals(guessedWord, StringComparison.OrdinalIgnoreCase)) {
				if (showDiscoveredWords) {
					if (!wordCounted[wordIndex]) {
						wordCompleted[wordIndex] = true;
						wordCounted[wordIndex] = true;
						wordsCompleted++;
						return true;
					}
				} else {
					if( !wordCompleted[wordIndex]) {
						wordCompleted[wordIndex] = true;
						wordCounted[wordIndex] = true;
						wordsCompleted++;
						return true;
					}
				}
			}
			wordIndex++;
		}
		return false;
	}

	public bool HasCompletedLevel(){
		// Returns false before Init, while words is still null.
		if (words != null) {
			return wordsCompleted == words.Count;
		}
		return false;
	}

	/// <summary>
	/// This will find the transform of a given letter that should be hidden; each call hands out the next tile of that letter. Implemented for in game hints.
	/// </summary>
	/// <returns>The answer tile transform.</returns>
	/// <param name="word">Word.</param>
	/// <param name="letter">Letter.</param>
	public Transform GetAnswerTileTransform(string word, string letter){

		// The word must match the stored form exactly. Returns null when no word matches, and the
		// first match wins when words repeat.
		foreach (var data in wordDataList) {
			if(data.isWord(word)){
				return data.GetTransformForLetter(letter);
			}
		}
		return null;
	}
}
