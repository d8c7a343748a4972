/*
 * Draws each PSACell's extras from its cell info on top of the base visual update: the selection
 * highlight, letter and weather overlays, an affected-weather effect, glitter and the blank-block
 * animation. Overlay objects come from ObjectCacheManager when a cell needs one and go back to it
 * when the cell no longer qualifies. The serialized random-type and cell-data lists are exposed
 * through the base class's untyped IList properties, and NewCellData supplies the concrete
 * CellData subclass.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using fastJSON;
using NorneFen.Util;

namespace PopStarArcade {
public class PSACellManager : NorneFen.GGame.GameCellManagerBase<GameCellStatus, GameCellType>
{
	[System.Serializable]
	public class CellData : NorneFen.GGame.GameCellManagerBase
		<GameCellStatus, GameCellType>.CellData
	{
	}
	[System.Serializable]
	public class RandomCellType : NorneFen.GGame.GameCellManagerBase
		<GameCellStatus, GameCellType>.RandomCellType
	{
	}

	public GameObject glitterObject;
	public PSALetter[] letters = new PSALetter[0];
	public PSAWeather[] weathers = new PSAWeather[0];
	public GameObject[] affectedWeathers = new GameObject[0];
	public string[] blankSprites = new string[] { 
		"Block_Blank_Red", "Block_Blank_Yellow",
		"Block_Blank_Green", "Block_Blank_Blue", "Block_Blank_Purple"
	};
	[SerializeField]
	protected List<RandomCellType> mRandomCellTypes = new List<RandomCellType>();
	[SerializeField]
	[HideInInspector]
	protected List<CellData> mCellData = new List<CellData>();

	#region GameCellManagerBase functions
	public override System.Collections.IList randomCellTypes {
		get{ return mRandomCellTypes; }
	}

	public override System.Collections.IList cellData {
		get{ return mCellData; }
	}

	public override NorneFen.GGame.GameCellManagerBase<GameCellStatus,GameCellType>.CellData NewCellData ()
	{
		return new CellData();
	}

	public override void UpdateCellVisual (
		NorneFen.GGame.GameCellBase<GameCellStatus, GameCellType> cellBase)
	{
		var cell = cellBase as PSACell;
		// A cell with a mover set is skipped entirely, including the base visual update.
		if (cell.mover)
			return;
		base.UpdateCellVisual (cell);

		if (cell.selectionSprite) {
			// The highlight shows for a selected cell, or for a cell in the popping group that is
			// still Normal and not empty.
			cell.selectionSprite.gameObject.SetActive(cell.cellInfo.isSelected ||
				(cell.cellInfo.isPopping && 
					cell.cellInfo.cellStatus == GameCellStatus.Normal &&
					!cell.cellInfo.isEmpty));
		}
		bool isNormal = cell.cellInfo.cellStatus == GameCellStatus.Normal;
		// An out-of-range letterIndex is treated as no letter, so any existing letter object goes
		// back to the cache.
		bool hasLetter = isNormal && cell.cellInfo.cellType == GameCellType.Letter && 
			cell.cellInfo.letterIndex >= 0 && cell.cellInfo.letterIndex < letters.Length;
		if (hasLetter) {
			if (!cell.letter) {
				cell.letter = NorneFen.ObjectCacheManager.instance.Instantiate<PSALetter>
					(letters[cell.cellInfo.letterIndex], cell.transform);
			}
			// The template and sprite name are set on every update, so a letter object reused from
			// the cache shows the current index's sprite.
			cell.letter.template = letters[cell.cellInfo.letterIndex];
			cell.letter.spriteLetter.spriteName = cell.letter.template
				.spriteLetter.spriteName;
			cell.letter.SetNeighborCount(cell.cellInfo.neighborCount);
		} else {
			if (cell.letter) {
				NorneFen.ObjectCacheManager.instance.Return(cell.letter.gameObject);
				cell.letter = null;
			}
		}

		bool hasWeather = isNormal && cell.cellInfo.cellType == GameCellType.Weather;
		if (hasWeather) {
			// The weather value minus one indexes weathers; for example, a weather value of 1 uses
			// weathers[0]. Values outside the array give no template, and no object is created.
			int weatherIndex = (int)cell.cellInfo.weather - 1;
			var weatherTemp = weatherIndex >= 0 && weatherIndex < weathers.Length ?
				weathers[weatherIndex] : null;
			// An existing weather object is kept as it is, and a newly created one stays hidden
			// while the cell's intro is still processing.
			if (weatherTemp && !cell.weather) {
				cell.weather = NorneFen.ObjectCacheManager.instance.Instantiate<PSAWeather>
					(weatherTemp, cell.transform);
				cell.weather.gameObject.SetActive(!cell.cellInfo.processingIntro);
			}
		} else {
			if (cell.weather) {
				NorneFen.ObjectCacheManager.instance.Return(cell.weather.gameObject);
				cell.weather = null;
			}
		}

		// Letter and weather cells without a star type (starType of zero or less) cycle through
		// the blank block sprites.
		if ((hasLetter || hasWeather) && cell.cellInfo.starType <= 0) {
			cell.PlayAnimation(blankSprites, true);
		} else {
			cell.StopAnimation();
		}

		if (isNormal && cell.cellInfo.affectedWeather != WeatherEffect.None) {
			// Uses the same offset-by-one indexing as the weather overlay, but into
			// affectedWeathers.
			int weatherIndex = (int)cell.cellInfo.affectedWeather - 1;
			var weatherTemp = weatherIndex >= 0 && weatherIndex < affectedWeathers.Length ?
				affectedWeathers[weatherIndex] : null;
			if (weatherTemp && !cell.affectedWeatherObject) {
				cell.affectedWeatherObject = NorneFen.ObjectCacheManager.instance.Instantiate
					(weatherTemp, cell.transform);
				cell.affectedWeatherObject.SetActive(true);
			}
		} else {
			if (cell.affectedWeatherObject) {
				NorneFen.ObjectCacheManager.instance.Return(cell.affectedWeatherObject);
				cell.affectedWeatherObject = null;
			}
		}

		if (isNormal && cell.glittering) {
			if (glitterObject && !cell.glitterObject) {
				cell.glitterObject = NorneFen.ObjectCacheManager.instance.Instantiate
					(glitterObject, cell.transform);
				cell.glitterObject.SetActive(true);
			}
		} else {
			if (cell.glitterObject) {
				NorneFen.ObjectCacheManager.instance.Return(cell.glitterObject);
				cell.glitterObject = null;
			}
		}

		// The cell object's UI material is reset to the FX panel cell on every visual update.
		if (cell.cellObjectInstance) {
			cell.cellObjectInstance.SetUIMaterial(GameFXManager.
				instance.fxPanelCell, 0);
		}
	}
	#endregion
}
}
