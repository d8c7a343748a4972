/*
 * Acts directly on the live game state: it turns selected stars into letters, toggles the weather
 * of normal weather cells, sets the stage and replays a rank change on the assigned RankInGame.
 * coin reads and writes the coin item count.
 */
using UnityEngine;
using System.Collections.Generic;
using NorneFen.UI;

namespace PopStarArcade {
	public class AdminTool : MonoBehaviour {
		public RankInGame rank;

		public int coin {
			get { return ItemManager.instance.coinItem.itemCount; }
			set { ItemManager.instance.coinItem.itemCount = value; }
		}
		
		public void SelectedToLetter() {
			List<NorneFen.GGame.GameCellInfoBase<GameCellStatus, GameCellType>> selectedCells = new List<NorneFen.GGame.GameCellInfoBase<GameCellStatus, GameCellType>>(PSALogic.instance.gameGrid.selectedCells);
			foreach (PSACellInfo cell in selectedCells) {
				if (cell.cellType != GameCellType.Star) continue;
				
				// The letter index is drawn from 0 to letters.Length - 1, and non-star cells are
				// left unchanged.
				cell.SetLetter(Random.Range(0, PSALogic.instance.letters.Length));
			}
		}
		
		public void ChangeWeather() {
			PSACellInfo cellInfo;
			UIGridItemData[,] dataArray = PSALogic.instance.gameGrid.dataArray;
			int i, j;
			int rows = dataArray.GetLength(0), columns = dataArray.GetLength(1);
			
			for (i = 0; i < rows; ++i) {
				for (j = 0; j < columns; ++j) {
					cellInfo = (PSACellInfo)dataArray[i, j];
					
					if (cellInfo.cellStatus == GameCellStatus.Normal && cellInfo.cellType == GameCellType.Weather) {
						// Rain becomes Snow and any other weather becomes Rain, so repeated calls
						// alternate between the two.
						if (cellInfo.weather == WeatherEffect.Rain) cellInfo.weather = WeatherEffect.Snow;
						else cellInfo.weather = WeatherEffect.Rain;
						
						cellInfo.cell.UpdateWeather();
					}
				}
			}
		}
		
		public void ChangeStage(int stage) {
			StageLogic.instance.stage = stage;
		}
		
		public void ChangeRank() {
			// Does nothing when no rank is assigned or when the player's entry is already at index
			// 0.
			if (!rank || rank.selfItem.index == 0) return;
			
			rank.PlayChangeRank(rank.selfItem.index);
		}
	}
}
