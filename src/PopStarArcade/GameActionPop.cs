/*
 * Records one pop move so it can be saved as JSON and undone with animation. While popping,
 * AddCellInfo and AddLetterCell capture each popped cell with its position and each star that
 * became a letter with its star type; CompleteAction then finds the columns left empty.
 * ProcessUndo reverses the move. It shifts emptied columns back, restores letters and lifts stars
 * to reopen each popped slot. It animates them along curves precomputed by SimulateCellMovement,
 * then removes the pop score.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using NorneFen;
using NorneFen.UI;

using MiniJSON;

namespace PopStarArcade {
	public class GameActionPop : GameAction {
		#region Simulation data
		/// <summary>
		/// Sample spacing in seconds for the precomputed curves; GetSimulationData divides elapsed
		/// time by it to find a sample.
		/// </summary>
		private static float mSimulationTick = 0.01f;
		/// <summary>
		/// Indexed by the number of rows a cell moves, from 1 to 9; slot 0 stays null.
		/// </summary>
		private static List<float>[] mSimulationData;
		#endregion
		
		/// <summary>
		/// Popped cells in pop order; ProcessUndo walks this list backward.
		/// </summary>
		private List<Cell> cells = new List<Cell>();
		private HashSet<PSACellInfo> cellInfos = new HashSet<PSACellInfo>();
		/// <summary>
		/// Columns emptied by the pop, sorted ascending by ProcessUndo before they are reinserted.
		/// </summary>
		private List<int> leftedColumns = new List<int>();
		private List<LetterCell> letterCells = new List<LetterCell>();
		
		public override GameActionType actionType {
			get { return GameActionType.Pop; }
		}

		public int popCount {
			get { return cells.Count; }
		}
		
		/// <summary>
		/// Each cell's position is written twice: row and column come from its current place, while
		/// lastRow and lastColumn come from where it was when recorded.
		/// </summary>
		public override void MakeJson(Dictionary<string, object> actionDict) {
			List<object> cellDicts = new List<object>();
			List<object> letterCellDicts = new List<object>();
			
			foreach (Cell cell in cells) {
				Dictionary<string, object> cellDict = new Dictionary<string, object>();
				
				cellDict.Add("row", cell.row);
				cellDict.Add("column", cell.column);
				
				cellDict.Add("lastRow", cell.lastRow);
				cellDict.Add("lastColumn", cell.lastColumn);
				
				cellDicts.Add(cellDict);
			}
			
			foreach (LetterCell letterCell in letterCells) {
				Dictionary<string, object> letterCellDict = new Dictionary<string, object>();
				
				letterCellDict.Add("row", letterCell.row);
				letterCellDict.Add("column", letterCell.column);
				
				letterCellDict.Add("starType", letterCell.starType);
				
				letterCellDicts.Add(letterCellDict);
			}
			
			actionDict.Add("cells", cellDicts);
			actionDict.Add("letterCells", letterCellDicts);
			actionDict.Add("leftedColumns", leftedColumns);
		}
		
		public override bool ParseJson(Dictionary<string, object> actionDict) {
			List<object> cellDicts = null;
			List<object> leftedColumnDicts = null;
			List<object> letterCellDicts = null;
			
			if (!Util.ParseList(actionDict, "cells", ref cellDicts)) {
				Logger.LogError("GameActions.ParseString() error : cant parse 'cells' string !!!");
				return false;
			}
			
			if (!Util.ParseList(actionDict, "leftedColumns", ref leftedColumnDicts)) {
				Logger.LogError("GameActions.ParseString() error : cant parse 'leftedColumns' string !!!");
				return false;
			}
			
			// letterCells is optional: when it is missing, no letters are restored on undo. An
			// entry whose position has no cell info is dropped.
			if (Util.ParseList(actionDict, "letterCells", ref letterCellDicts)) {
				foreach (Dictionary<string, object> letterCellDict in letterCellDicts) {
					int row = 0, column = 0, starType = 0;
					
					if (!Util.ParseInt(letterCellDict, "row", ref row)) {
						Logger.LogError("GameActions.ParseString() error : cant parse 'row' string !!!");
						return false;
					}
					
					if (!Util.ParseInt(letterCellDict, "column", ref column)) {
						Logger.LogError("GameActions.ParseString() error : cant parse 'column' string !!!");
						return false;
					}
					
					if (!Util.ParseInt(letterCellDict, "starType", ref starType)) {
						Logger.LogError("GameActions.ParseString() error : cant parse 'starType' string !!!");
						return false;
					}
					
					PSACellInfo letterCellInfo = PSALogic.instance.GetCellInfo(row, column);
					if (letterCellInfo != null) letterCells.Add(new LetterCell(letterCellInfo, starType));
				}
			}
			
			foreach (Dictionary<string, object> cellDict in cellDicts) {
				Cell cell = new Cell();
				int row = 0, column = 0;
				
				if (!Util.ParseInt(cellDict, "row", ref row)) {
					Logger.LogError("GameActions.ParseString() error : cant parse 'row' string !!!");
					return false;
				}
				
				if (!Util.ParseInt(cellDict, "column", ref column)) {
					Logger.LogError("GameActions.ParseString() error : cant parse 'column' string !!!");
					return false;
				}
				
				// Setting cellInfo also copies its current row and column into lastRow and
				// lastColumn; the two parses below then overwrite them with the stored values.
				cell.cellInfo = PSALogic.instance.GetCellInfo(row, column);
				
				if (!Util.ParseInt(cellDict, "lastRow", ref cell.lastRow)) {
					Logger.LogError("GameActions.ParseString() error : cant parse 'row' string !!!");
					return false;
				}
				
				if (!Util.ParseInt(cellDict, "lastColumn", ref cell.lastColumn)) {
					Logger.LogError("GameActions.ParseString() error : cant parse 'column' string !!!");
					return false;
				}
				
				cells.Add(cell);
				cellInfos.Add(cell.cellInfo);
			}
			
			foreach (object leftedColumnDict in leftedColumnDicts) {
				// JSON numbers may not arrive as int, so each entry is converted rather than cast.
				int column = (int)Convert.ChangeType(leftedColumnDict, typeof(int));
				leftedColumns.Add(column);
			}

			return true;
		}
		
		/// <summary>
		/// Call this while the cell still sits where it was popped, because lastRow and lastColumn
		/// are taken from its position now and ProcessUndo reopens that slot.
		/// </summary>
		public void AddCellInfo(PSACellInfo cellInfo) {
			Cell cell = new Cell();
			cell.cellInfo = cellInfo;
			cells.Add(cell);
			cellInfos.Add(cellInfo);
			
			if (cellInfo.cell.debug) Logger.Log("Debug Cell : (" + cellInfo.row + "," + cellInfo.column + ") / (" + cell.lastRow + "," + cell.lastColumn + ")");
		}
		
		public void AddLetterCell(PSACellInfo cellInfo) {
			letterCells.Add(new LetterCell(cellInfo, cellInfo.starType));
		}
		
		/// <summary>
		/// Call this after every popped cell has been added. A column counts as emptied only when
		/// each of its Normal stars is among the popped cells; one remaining Normal star outside
		/// the pop keeps the column in place.
		/// </summary>
		public void CompleteAction() {
			HashSet<int> poredColumns = new HashSet<int>();
			PSALogic gameLogic = PSALogic.instance;
			
			for (int i = 0; i < cells.Count; ++i) {
				Cell cell = cells[i];
				if (poredColumns.Contains(cell.cellInfo.column)) continue;
				poredColumns.Add(cell.cellInfo.column);
				
				bool willLefted = true;
				for (int j = 0; j < gameLogic.gameGrid.rows; ++j) {
					PSACellInfo c = gameLogic.GetCellInfo(j, cell.cellInfo.column);
					if (c.cellStatus != GameCellStatus.Normal || !c.isStar) continue;
					
					if (!cellInfos.Contains(c)) {
						willLefted = false;
						break;
					}
				}
				
				if (willLefted) leftedColumns.Add(cell.cellInfo.column);
			}
		}
		
		/// <summary>
		/// For each drop of i cells, with i from 1 to 9, steps a fall from initialVelocity under
		/// moveAcceleration in 0.01 s ticks, bouncing at maxMove with velocity reversed and scaled
		/// by bounceFactor. The samples are then stored reversed and shifted by -maxMove, so each
		/// curve runs from 0 to -maxMove: the fall played backward.
		/// </summary>
		public static void SimulateCellMovement(PSACellInfo.Settings settings, float cellDistance) {
			NorneFen.Util.PerfTimer.Start("GameActionPop");
			mSimulationData = new List<float>[10];
			for (int i = 1; i < 10; ++i) {
				float velocity = settings.initialVelocity;
				float move = 0;
				float maxMove = cellDistance * i;

				bool isBounce = false;
				bool isStop = false;
				
				List<float> simulationData = new List<float>();
				simulationData.Add(0);
				
				while (!isStop) {
					float deltaMove = velocity * mSimulationTick + 0.5f * settings.moveAcceleration * mSimulationTick * mSimulationTick;
					velocity += settings.moveAcceleration * mSimulationTick;
					
					// A velocity already positive on the tick right after a bounce means the
					// rebound died within one tick, so the curve ends.
					if (isBounce && velocity > 0) break;
					
					isBounce = false;
					
					move += deltaMove;
					
					if (move >= maxMove) {
						// An impact at speed 100 or less ends the curve without a bounce; a faster
						// impact is clamped to maxMove and rebounds.
						if (velocity <= 100) break;
						
						move = maxMove;
						velocity = -velocity * settings.bounceFactor;
						isBounce = true;
					}
					
					simulationData.Add(move);
				}
				
				// Pins the resting point at maxMove, which becomes the first sample, 0, after
				// reversal.
				simulationData.Add(maxMove);
				
				mSimulationData[i] = new List<float>();
				for (int j = simulationData.Count - 1; j >= 0 ; --j) {
					mSimulationData[i].Add(simulationData[j] - maxMove);
				}
			}
			NorneFen.Util.PerfTimer.AddItem("SimulationMovement", "GameActionPop");
			NorneFen.Util.PerfTimer.Stop("GameActionPop");
		}
		
		/// <summary>
		/// Interpolates linearly between neighbouring samples: at time 0.025, time/0.01 is 2.5, so
		/// the result lies halfway between samples 2 and 3. Past the last pair, stop is set and the
		/// final sample is returned.
		/// </summary>
		public static float GetSimulationData(int index, float time, out bool stop) {
			time = time / mSimulationTick;
			int t = Mathf.FloorToInt(time);
			
			if (t+1 >= mSimulationData[index].Count) {
				stop = true;
				return mSimulationData[index][mSimulationData[index].Count-1];
			}
			
			stop = false;
			return Mathf.Lerp(mSimulationData[index][t], mSimulationData[index][t+1], time - t);
		}
		
		/// <summary>
		/// lastRow and lastColumn keep the grid position at recording time, while row and column
		/// follow the cell info as it moves.
		/// </summary>
		class Cell {
			private PSACellInfo mCellInfo;
			
			public int lastRow, lastColumn;
			
			public PSACellInfo cellInfo {
				get { return mCellInfo; }
				set {
					mCellInfo = value;
					lastRow = mCellInfo.row;
					lastColumn = mCellInfo.column;
				}
			}
			
			public int row {
				get { return mCellInfo.row; }
			}
			
			public int column {
				get { return mCellInfo.column; }
			}
		}
		
		class LetterCell {
			public PSACellInfo cellInfo;
			public int starType;
			
			public LetterCell() {
				
			}
			
			public LetterCell(PSACellInfo cellInfo, int starType) {
				this.cellInfo = cellInfo;
				this.starType = starType;
			}
			
			public int row {
				get { return cellInfo.row; }
			}
			
			public int column {
				get { return cellInfo.column; }
			}
		}
		
		/// <summary>
		/// Must run as a coroutine, because it yields for column moves and for every animation
		/// frame.
		/// </summary>
		public override IEnumerator ProcessUndo(AudioClip audioClip) {
			PSALogic gameLogic = PSALogic.instance;
			List<PSACellInfo> processedCellInfo = new List<PSACellInfo>();
			List<Vector3> cellPositions = new List<Vector3>();
			List<int> cellRows = new List<int>();
			
			if (leftedColumns.Count != 0) {
				if (audioClip) ManagerBase<NorneFen.FX.SoundManager>.instance.PlaySound(audioClip, NorneFen.FX.SoundType.FX);
				
				// Ascending order is needed by the remapping below, which counts the lefted
				// columns one after another.
				leftedColumns.Sort();
				
				List<PSACellInfo> columnCells = new List<PSACellInfo>();
				int emptyColumn = -1;
				float duration = 0f;
				
				// Each column is handled through its bottom-row cell; emptyColumn becomes the
				// first column whose bottom cell is empty or popped.
				for (int column = 0 ; column < gameLogic.gameGrid.columns ; ++column) {
					PSACellInfo cellInfo = gameLogic.GetCellInfo(gameLogic.gameGrid.rows-1, column);
					
					columnCells.Add(cellInfo);
					
					if (emptyColumn == -1) {
						if (cellInfo.isEmpty || cellInfo.cellStatus == GameCellStatus.Pop) {
							emptyColumn = column;
						}
					}
				}
				
				// The k-th column from emptyColumn onward is moved back to the k-th lefted
				// position.
				for (int column = 0 ; column < leftedColumns.Count ; ++column) {
					gameLogic.gameGrid.MoveToColumns(columnCells[emptyColumn + column], leftedColumns[column]);
				}
				
				// Columns left of emptyColumn shift right past each lefted column at or before
				// them. With leftedColumns 1 and 3, column 0 stays, 1 goes to 2, 2 goes to 4
				// (passing 1, then 3) and 3 goes to 5.
				for (int column = 0 ; column < emptyColumn ; ++column) {
					int newColumn = column;
					for (int i = 0; i < leftedColumns.Count ; ++i) {
						if (newColumn >= leftedColumns[i]) {
							++newColumn;
						}
					}
					
					if (newColumn != column) {
						duration = Mathf.Max(duration, gameLogic.gameGrid.MoveToColumns(columnCells[column], newColumn));
					}
				}
				
				if (duration > 0) {
					yield return new WaitForSeconds(duration);
				}
			}
			
			foreach (LetterCell letterCell in letterCells) {
				PSACellInfo cellInfo = letterCell.cellInfo;
				
				if (cellInfo != null) {
					if (cellInfo.cellType != GameCellType.Letter) {
						Logger.LogError("GameActionPop.ProcessUndo() error : stored letter cell(" + cellInfo.row + "," + cellInfo.column + ") is not letter (" + cellInfo.cellType + ") !!!");
					} else {
						cellInfo.cellType = GameCellType.Star;
						cellInfo.starType = letterCell.starType;
					}
				}
			}
			
			if (audioClip) ManagerBase<NorneFen.FX.SoundManager>.instance.PlaySound(audioClip, NorneFen.FX.SoundType.FX);
			
			// Later pops are undone first, in reverse of the order in which they changed the grid.
			for (int c = cells.Count-1 ; c >= 0 ; --c) {
				Cell cell = cells[c];
				// Every Normal star in rows 1 through lastRow of the recorded column is swapped
				// with the cell above it, which frees the slot at lastRow.
				for (int r = 1 ; r <= cell.lastRow ; ++r) {
					PSACellInfo cellInfo = gameLogic.GetCellInfo(r, cell.lastColumn);
					if (cellInfo.cellStatus != GameCellStatus.Normal || !cellInfo.isStar) continue;
					
					// undoRow is -1 until a cell is first lifted in this undo. The first lift
					// records its starting row and position; later lifts only decrement undoRow.
					if (cellInfo.undoRow != -1) {
						--cellInfo.undoRow;
					} else {
						cellInfo.undoRow = cellInfo.row - 1;
						
						processedCellInfo.Add(cellInfo);
						cellRows.Add(cellInfo.row);
						cellPositions.Add(gameLogic.gameGrid.GetOriginPosition(cellInfo.row, cellInfo.column));
					}
					
					gameLogic.gameGrid.ReplaceItems(cellInfo, gameLogic.GetCellInfo(cellInfo.row - 1, cellInfo.column), false, false, false);
				}
			}
			
			float moveTime = 0;
			bool allStop = false;
			
			// Runs for at least one frame and ends once every animated cell reports that its curve
			// has stopped.
			while (!allStop) {
				allStop = true;

				yield return null;

				moveTime += Time.deltaTime;
				
				for (int i = 0; i < processedCellInfo.Count ; ++i) {
					PSACellInfo cellInfo = processedCellInfo[i];
					Vector3 position = cellPositions[i];

					// A cell whose row index now exceeds its start row is placed at its start
					// position; any other cell is offset along the curve for the number of rows it
					// rose.
					if (cellRows[i] < cellInfo.row) {
						cellInfo.currentPosition = position;
					} else {
						bool stop;
						cellInfo.currentPosition = position - new Vector3(0, GetSimulationData(cellRows[i] - cellInfo.row, moveTime, out stop), 0);
						
						allStop = allStop && stop;
					}
				}
			}
			
			foreach (PSACellInfo cellInfo in processedCellInfo) {
				cellInfo.undoRow = -1;
			}

			for (int i = cells.Count-1 ; i >= 0 ; --i) {
				Cell cell = cells[i];
				cell.cellInfo.cellType = GameCellType.Star;
				cell.cellInfo.forcePosition = gameLogic.gameGrid.GetOriginPosition(cell.cellInfo.row, cell.cellInfo.column);
				cell.cellInfo.cell.cellSprite.ParentHasChanged();
			}
			
			// The pop score for this cell count is subtracted twice, once with each value of the
			// last flag.
			gameLogic.gameFactors.AddScore(-PSALogic.CalculateScore(cells.Count, false), PSAScoreType.Pop, true);
			gameLogic.gameFactors.AddScore(-PSALogic.CalculateScore(cells.Count, false), PSAScoreType.Pop, false);
			
			gameLogic.gameGrid.RefreshPositions(true);
		}
	}
}
