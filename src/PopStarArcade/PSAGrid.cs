/*
 * Grid of PSACellInfo that counts stars after the intro, turns star cells into weather or letter
 * cells, runs two shuffle animations and slides columns back to their origin. The dirtyCells
 * setter drives the flow: when the last moving cell settles and no pop is running, it starts the
 * column shift, and it refreshes item usability whenever the count changes to or from zero. isBusy
 * is true while a shuffle, a cell movement or a column shift is in progress. Shuffles turn cell
 * colliders off and raise the item-input ignore counter until they end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using fastJSON;
using NorneFen.UI;
using NorneFen;
using NorneFen.FX;

namespace PopStarArcade
{
public class PSAGrid : NorneFen.GGame.GameGridBase<GameCellStatus, GameCellType>
{
	public enum ShuffleType
	{
		Replace,
		Vacuum,
		Max
	}

	[DataSerializable]
	public bool endlessMode;
	public WeatherEffect[] subTypeWeathers = new WeatherEffect[] {
		WeatherEffect.None, WeatherEffect.Rain,
		WeatherEffect.None, WeatherEffect.Snow,
		WeatherEffect.None, WeatherEffect.None 
	};
	public float popupDelayTime = 0.2f;
	/// <summary>
	/// Scales the random per-cell acceleration of the vacuum shuffle. Cells go inward at 0.5–2
	/// times this value and come back at minus three times a new random factor.
	/// </summary>
	public float vacummAcceleration = 1000f;
	[DataSerializable]
	public bool openResultDialogs = true;
	[DataSerializable]
	public PSACellInfo.Settings cellSettings;
	float mNextPopupTime;
	/// <summary>
	/// Star counts indexed by star type, rebuilt by PlayCellIntro and cleared by InitList.
	/// GetLeftCell reads it for positive types.
	/// </summary>
	public int[] starsLeft;
	[System.NonSerialized]
	public int leftingColumn = -1;
	int	mDirtyCells;
	public bool shuffling;

	public int dirtyCells{
		get{ return mDirtyCells; }
		set{
			if (mDirtyCells == value)
				return;
			int oldValue = mDirtyCells;
			mDirtyCells = value;
			// Starts the column shift once every cell has stopped moving, unless the logic is
			// still popping.
			if (mDirtyCells == 0 && !gameLogic.isPopping) {
				CheckShiftLeft();
			}
			// usable Item
			if (oldValue == 0 || mDirtyCells == 0) {
				UIItemInventory.UpdateUsables();
			}
		}
	}
	public bool isBusy{
		get{
			return shuffling || dirtyCells != 0 || !(leftingColumn == -1);
		}
	}

	public PSALogic gameLogic{
		get{ return base.gameLogic as PSALogic; }
	}

	#region UIGridBase functions
	protected override UIGridItemData NewGridItemData ()
	{
		// Every new cell info shares the grid's cellSettings and the logic's debug flag.
		return new PSACellInfo () {settings = cellSettings, debug = gameLogic.debug};
	}

	public override void ReplaceItems (UIGridItemData item1, UIGridItemData item2, bool immediate,
		bool move1 = true, bool move2 = true, int springStrength = 0)
	{
		base.ReplaceItems (item1, item2, immediate, move1, move2, springStrength);
	}
	#endregion

	#region override functions
	public override void InitList ()
	{
		starsLeft = null;
		base.InitList ();
	}
	#endregion

	public void PlayCellIntro ()
	{
		// Sized maxStarTypes + 1 so a star type indexes it directly. With 5 types, the length is 6
		// and slots 1–5 are used.
		starsLeft = new int[PSALogic.instance.maxStarTypes + 1];
		PSACellInfo cellInfo;
		foreach (PSACellInfo cell in dataArray) {
			cellInfo = cell as PSACellInfo;
			cellInfo.PlayIntro ();
			if (cellInfo.isStar && cellInfo.starType > 0)
				starsLeft[cellInfo.starType]++;
		}
	}

	/// <summary>
	/// Sets the weather cell.
	/// </summary>
	/// <returns>The weather type.</returns>
	/// <param name="count">Count.</param>
	public WeatherEffect SetWeatherCell (int count)
	{
		var weatherType = WeatherEffect.None;
		List<int> weatherIndices = new List<int>();
		// Integer Random.Range excludes its upper bound, so the enum value is 1 or 2. All cells
		// converted in one call share this type.
		weatherType = (WeatherEffect)Random.Range (1, 3);
		List<PSACellInfo> cells = new List<PSACellInfo>();
		for (int i = 0; i < count; i++) {
			// mDefaultCells is used up as a pool. If it runs out, the method returns None, even
			// after some cells were already converted.
			if (mDefaultCells.Count == 0)
				return WeatherEffect.None;
			int randomIndex = UnityEngine.Random.Range (0, mDefaultCells.Count);
			var cell = mDefaultCells [randomIndex] as PSACellInfo;
			// A picked cell that is not a Normal star leaves the pool, and i is stepped back, so
			// count covers only conversions.
			if (cell.cellStatus != GameCellStatus.Normal ||
				cell.cellType != GameCellType.Star) {
				mDefaultCells.RemoveAt (randomIndex);
				i--;
				continue;
			}
			var oldStarType = cell.starType;
			cell.weather = weatherType;
			cell.cellType = GameCellType.Weather;
			// With canChangeStarWeather set, a weather cell loses its star type; otherwise it
			// keeps its old one.
			if (PSALogic.instance.canChangeStarWeather)
				cell.starType = 0;
			else
				cell.starType = oldStarType;
			mDefaultCells.RemoveAt (randomIndex);
		}
		return weatherType;
	}

	public void MakeLetterCell (int count, Transform sourceTransform, int actionSeq)
	{
		List<PSACellInfo> cells = new List<PSACellInfo>();
		foreach (PSACellInfo cellInfo in dataArray) {
			if(!cellInfo.isPopping && cellInfo.cellStatus == GameCellStatus.Normal
				&& cellInfo.cellType == GameCellType.Star)
				cells.Add(cellInfo);
		}
		for (int i = 0; i < count; i++) {
			// Stops while two candidates are left, so one star cell always stays unconverted. A
			// count of 5 with 3 candidates converts 2 cells.
			if (cells.Count <= 1)
				break;
			int randomIndex = UnityEngine.Random.Range(0, cells.Count);
			var cell = cells [randomIndex];
			cells.RemoveAt(randomIndex);
			// A positive actionSeq also records the conversion as a game action.
			if (actionSeq > 0)
				gameLogic.AddGameActionLetter(cell, actionSeq);
			cell.SetLetter (UnityEngine.Random.Range (0, PSALogic.instance.letters.Length));
			if (sourceTransform)
				cell.cell.letter.PlaySpawn (sourceTransform);
		}
		gameLogic.checkGameEnd = true;
	}

	public void SetLetterCell (float rate)
	{
		foreach (PSACellInfo cellInfo in mDefaultCells) {
			if (cellInfo.cellType != GameCellType.Star)
				continue;
			// Each star cell in the default pool becomes a letter with a chance of about rate.
			if (Random.Range (0f, 1f) > rate)
				continue;
			cellInfo.SetLetter (UnityEngine.Random.Range (0, PSALogic.instance.letters.Length));
		}
	}

	#region shuffling
	public void ShuffleCells (ShuffleType shuffleType, int randomSeed, float option, AudioClip audioClip)
	{
		// A shuffle request made while one is running is ignored.
		if (shuffling)
			return;
		// Colliders, selection and pending actions are cleared before cells move; EndShuffle turns
		// the colliders back on. Only Normal star cells take part.
		ToggleCollisions (false);
		gameLogic.ClearSelection ();
		gameLogic.ClearGameAction ();
		List<PSACellInfo> cells = new List<PSACellInfo> ();
		foreach (PSACellInfo cellInfo in dataArray) {
			if (cellInfo != null && cellInfo.isStar && 
				cellInfo.cellStatus == GameCellStatus.Normal)
				cells.Add (cellInfo);
		}
		switch (shuffleType) {
		case ShuffleType.Replace:
			shuffling = true;
			StartCoroutine (ProcessShuffleReplace (cells, randomSeed, option, audioClip));
			break;
		case ShuffleType.Vacuum:
			shuffling = true;
			StartCoroutine (ProcessShuffleVacumm (cells, randomSeed));
			break;
		}
	}

	void EndShuffle ()
	{
		shuffling = false;
		RefreshPositions ();
		ToggleCollisions(true);
	}

	IEnumerator ProcessShuffleReplace (List<PSACellInfo> cells, int randomSeed, float duration, AudioClip audioClip)
	{
		// Raised here and lowered when the coroutine ends, so item input is ignored during the
		// shuffle.
		ItemManager.instance.ignoreCountItemInput++;
		float startTime = Time.time;
		// Each swap round waits one cell tween time before the next round.
		float delay = itemTemplate.iTweenTime.y;
		// A seeded System.Random gives the same swap pairs for the same seed and cell order.
		System.Random random = new System.Random (randomSeed);
		while (Time.time - startTime < duration) {
			List<PSACellInfo> tempCells = new List<PSACellInfo> (cells);
			if (audioClip)
				SoundManager.instance.PlaySound (audioClip, SoundType.FX);
			// Pairs are drawn without replacement. With 7 cells, a round makes 3 swaps and one
			// cell stays in place.
			while (tempCells.Count >= 2) {
				int index = random.Next(0, tempCells.Count);
				var cell1 = tempCells[index];
				tempCells.RemoveAt(index);
				index = random.Next(0, tempCells.Count);
				var cell2 = tempCells[index];
				tempCells.RemoveAt(index);
				ReplaceItems(cell1, cell2, false);
				if (tempCells.Count < 2)
					break;
			}
			yield return new WaitForSeconds (delay);
		}
		EndShuffle ();
		ItemManager.instance.ignoreCountItemInput--;
	}

	IEnumerator ProcessShuffleVacumm (List<PSACellInfo> cells, int randomSeed)
	{
		ItemManager.instance.ignoreCountItemInput++;
		// All participating cells fly toward the camera's local position.
		Vector3 center = mCameraTransform.localPosition;
		System.Random random = new System.Random (randomSeed);
		foreach (PSACellInfo cellInfo in cells) {
			cellInfo.MoveToPosition (center, 0,
				vacummAcceleration * Random.Range (0.5f, 2f));
		}
		// Yields one frame, then waits until no cell is dirty, meaning the cells have gathered at
		// the center.
		yield return null;
		while (dirtyCells != 0)
			yield return null;
		foreach (PSACellInfo cellInfo in cells) {
			// While the cells are bunched together, each one swaps data with a random cell,
			// possibly itself, without moving and with spring strength 10.
			ReplaceItems (cellInfo, cells[random.Next(0, cells.Count)], false, false, false, 10);
		}
		yield return new WaitForSeconds (1f);
		foreach (PSACellInfo cellInfo in cells) {
			// The return uses a negative acceleration three times stronger on average than the
			// inward trip.
			cellInfo.MoveToPosition (GetOriginPosition (cellInfo.row, cellInfo.column), 0,
				-vacummAcceleration * Random.Range (0.5f, 2f) * 3);
		}
		while (dirtyCells != 0)
			yield return null;
		EndShuffle ();
		ItemManager.instance.ignoreCountItemInput--;
	}
	#endregion

	public void CheckShiftLeft ()
	{
		StartCoroutine (ProcessShiftLeft ());
	}

	public System.Collections.IEnumerator ProcessShiftLeft ()
	{
		// Checks the bottom-row cell of each column. A column moves only if that cell's current
		// position differs from its origin.
		float duration = 0;
		leftingColumn = -1;
		for (int col = 0; col < columns; col++) {
			var cellInfo = GetCellInfo (rows - 1, col);
			var originPosition = GetOriginPosition (cellInfo.row, cellInfo.column);
			if (cellInfo.currentPosition == originPosition) {
				continue;
			}
			if (leftingColumn == -1)
				leftingColumn = col;
			// The wait below uses the longest tween time of all moved columns.
			duration = Mathf.Max (duration, MoveColumnToOrigin (cellInfo));
		}
		if (leftingColumn != -1) {
			yield return new WaitForSeconds (duration);
			// Positions are refreshed and leftingColumn is cleared only after the longest tween,
			// which ends the isBusy state.
			RefreshPositions ();
			leftingColumn = -1;
		}
	}

	public void ToggleCollisions (bool on)
	{
		foreach (PSACell cell in mVisibleItems) {
			cell.ToggleCollider (on);
		}
	}

	public float MoveColumnToOrigin (PSACellInfo cellInfo)
	{
		float resultTime = 0;
		// Walks the upCell chain, so every cell above the given one moves too.
		while (cellInfo != null) {
			cellInfo.cell.iTweenMove = true;
			if (cellInfo.cell.iTweenTime.y > resultTime) {
				resultTime = cellInfo.cell.iTweenTime.y;
			}
			cellInfo.cell.MoveToPosition (GetOriginPosition (cellInfo.row, cellInfo.column));
			cellInfo = cellInfo.upCell;
		}
		return resultTime;
	}

	public float MoveToColumns (PSACellInfo cellInfo, int newColumn)
	{
		float resultTime = 0;
		while (cellInfo != null) {
			// Each cell in the chain is rewritten into the new column of dataArray. Empty or
			// popping cells are updated in the data but not moved.
			cellInfo.column = newColumn;
			dataArray[cellInfo.row, newColumn] = cellInfo;
			if (!cellInfo.isEmpty && cellInfo.cellStatus != GameCellStatus.Pop) {
				cellInfo.cell.iTweenMove = true;
				if (cellInfo.cell.iTweenTime.y > resultTime) {
					resultTime = cellInfo.cell.iTweenTime.y;
				}
				cellInfo.cell.MoveToPosition (GetOriginPosition (cellInfo.row, cellInfo.column));
			}
			cellInfo = cellInfo.upCell;
		}
		return resultTime;
	}

	public PSACellInfo GetCellInfo (int row, int column)
	{
		return GetCellInfo (row, column, false) as PSACellInfo;
	}

	public void RefreshPositions (bool setPosition = true)
	{
		foreach (PSACellInfo cellInfo in dataArray) {
			if (cellInfo != null) {
				cellInfo.RefreshPosition (setPosition);
			}
		}
	}

	public PSACellInfo[] GetDirtyCells ()
	{
		if (dataArray == null)
			return new PSACellInfo[]{ };
		List<PSACellInfo> result = new List<PSACellInfo> ();
		foreach (PSACellInfo cellInfo in dataArray) {
			if (cellInfo == null)
				continue;
			if (!cellInfo.dirty)
				continue;
			result.Add (cellInfo);
		}
		return result.ToArray ();
	}

	public int GetLeftCell (int cellSubType)
	{
		// Positive types use the intro counts; other types are counted by scanning Normal star
		// cells.
		if (cellSubType > 0)
			return starsLeft [cellSubType];
		int result = 0;
		foreach (PSACellInfo cellInfo in dataArray) {
			if (cellInfo.cellStatus == GameCellStatus.Normal 
				&& cellInfo.isStar
				&& cellInfo.starType == cellSubType) {
				result++;
			}
		}
		return result;
	}

	public int CellCountExcludeStatus (GameCellStatus cellStatus, GameCellType cellType)
	{
		int result = 0;
		// Sums cellCounts over status indices 0–2, skipping the given status. Skipping status 1
		// adds indices 0 and 2.
		for (int i = 0; i < 3; i++) {
			if (i == (int)cellStatus)
				continue;
			result += cellCounts[i , (int)cellType];
		}
		return result;
	}
}

[System.Serializable]
public class PSACellIntroSettings {
	public Rect spawnRect = new Rect(-300, 300, 600, 300);
	public float gravity;
	public float accelGravity = 2;
	public float velocity = -1;
	public float duration = 2;
	public int loopCount = 10;
	public float scalePower = 4;
	public float sidePower = 3;
	public GameObject spawnFx;
	public Transform fxParent;
	public float fxRatio = 0.1f;
}
}
