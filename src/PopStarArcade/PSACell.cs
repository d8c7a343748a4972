/*
 * A cell on a PSAGrid that is pooled and reused. It passes presses to PSALogic, plays punch,
 * glitter and flash effects on its sprite, and hands its letter, weather and effect objects back
 * to ObjectCacheManager. InitItem resets depth, collider and flash state when the cell is reused,
 * and ReleaseItem returns its child objects. Flash starts one ProcessFlash coroutine, and later
 * calls only adjust that coroutine's fields; an mFlashingTime of -1 means none is running.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using NorneFen;
using NorneFen.GGame;

namespace PopStarArcade
{
	public class PSACell : GameCellBase<GameCellStatus, GameCellType>
	{
		#region Variables

		public Vector3 neighborPunchAmount = new Vector3(0.5f, 0.5f, 0f);
		public Vector3 selectedPunchAmount = new Vector3(0f, 0.1f, 0f);
		public float selectedPunchTime = 0.2f;

		[NonSerialized] public PSALetter letter;
		[NonSerialized] public PSAWeather weather;
		[NonSerialized] public GameObject affectedWeatherObject;
		[NonSerialized] public GameObject glitterObject;
			
		public bool debug = false;

		public AudioClip audioLanding = null;
		
		/// <summary>
		/// Shared by all cells; OnPopItem sets it to the most recently popped cell.
		/// </summary>
		static public PSACell lastPopCell;

		private bool mGlittering = false;
		private Color mFlashColor = new Color(1, 1, 1, 0);
		/// <summary>
		/// -1 means no flash coroutine is running; otherwise it holds the seconds elapsed in the
		/// current flash.
		/// </summary>
		private float mFlashingTime = -1;
		private float mFlashDuration;
		private float mFlashLoopTime;
		#endregion

		#region RuntimeProperty

		public new PSAGrid gameGrid { get { return base.gameGrid as PSAGrid; } }

		public new PSACellInfo cellInfo { get { return base.cellInfo as PSACellInfo; } }

		public bool glittering { get{ return mGlittering; } }

		#endregion

		#region ICachable

		protected override void InitItem()
		{
			base.InitItem();

			// something wrong with the state
			if (mover) {
				return;
			}

			UpdateDepth();

			ToggleCollider(true);

			// Stops any coroutine left from the cell's previous use, such as ProcessFlash;
			// mFlashingTime is reset below so the next Flash starts a new one.
			StopAllCoroutines();

			if (cellSprite)
				cellSprite.alpha = 1;
			mFlashingTime = -1;
		}

		protected override void ReleaseItem()
		{
			base.ReleaseItem();

			if (letter) {
				ObjectCacheManager.instance.Return(letter.gameObject);
				letter = null;
			}
			if (weather) {
				ObjectCacheManager.instance.Return(weather.gameObject);
				weather = null;
			}
			if (affectedWeatherObject) {
				ObjectCacheManager.instance.Return(affectedWeatherObject);
				affectedWeatherObject = null;
			}
			if (glitterObject) {
				ObjectCacheManager.instance.Return(glitterObject);
				glitterObject = null;
			}
		}

		#endregion

		#region Select

		public override void OnSelectItem(bool isSelected)
		{
			base.OnSelectItem(isSelected);

			if (isSelected) {
				iTween.PunchPosition(gameObject,
					iTween.Hash("amount", selectedPunchAmount, "time", selectedPunchTime, "space", Space.Self));
			} else {
				// clear the score notice
				if (!debug)
					cellInfo.text = string.Empty;
			}
		}

		#endregion

		#region Render

		public void UpdateDepth()
		{
			// Lower row indices get higher depth: with 8 rows, row 0 gets 18 and row 7 gets 11.
			cellSprite.depth = 10 + gameGrid.rows - row;
		}

		#endregion

		#region Update

		public virtual void OnPopItem()
		{
			lastPopCell = this;
			
			EventManager.instance.ThrowEvent(EventType.Game_CellPop, this);

			if (weather) {
				weather.Play();
			
				// Cleared once playing starts, so ReleaseItem and UpdateWeather no longer return
				// this weather object to the cache.
				weather = null;

				GameFXManager.instance.OpenWeatherScore(cellInfo.weather);
			}
		}

		#endregion

		#region GameLogic

		protected override void OnPressItem(bool pressed)
		{
			base.OnPressItem(pressed);

			// cancel touching
			if (cellInfo.dirty)
				return;
			
			if (pressed) {
				if (letter)
					letter.OnTouch();
				if (weather)
					weather.OnTouch();

				PSALogic.instance.OnPressCell(cellInfo);
			}
		}

		#endregion

		#region UpdateCell

		public void UpdateWeather()
		{
			if (weather) {
				ObjectCacheManager.instance.Return(weather.gameObject);
				weather = null;
			}

			UpdateCell();
		}

		#endregion

		#region Collider

		public void ToggleCollider(bool enable)
		{
			try {
				if (enable) {
					// The collider turns on only for a Normal, non-empty cell; otherwise it stays
					// off even when enable is true.
					boxCollider.enabled = (cellInfo.cellStatus == GameCellStatus.Normal && !cellInfo.isEmpty);
				} else {
					boxCollider.enabled = false;
				}
			} catch (Exception ex) {
				Logger.LogException(ex);
			}
		}

		#endregion

		#region Animation

		public void GlitterNeighbors(bool includeSelf)
		{
			// Starts from the selected cells and passes the set to GetNeighborCells; being a
			// HashSet, it holds each cell once, so each glitters once.
			var s = new HashSet<GameCellInfoBase<GameCellStatus, GameCellType>>(gameGrid.selectedCells);
			gameGrid.gameLogic.GetNeighborCells(cellInfo, false, 0, s);

			foreach (PSACellInfo c in s) {
				if (!includeSelf && c == cellInfo)
					continue;
				c.cell.Glitter();
			}
		}

		/// <summary>
		/// Create glitter effect.
		/// </summary>
		public void Glitter()
		{
			// The flag is true only during this UpdateCell call, so code that reads glittering
			// there sees it set.
			mGlittering = true;

			UpdateCell();

			mGlittering = false;

			glitterObject = null;
		}

		public void Flash(Color color, float loopTime, float duration)
		{
			mFlashColor = color * 2;
			mFlashLoopTime = loopTime;

			if (mFlashingTime != -1) {
			    // During a running flash, the new duration is measured from the current elapsed
			    // time: at 1.5s with duration 2, the flash ends at 3.5s; 0 makes it endless.
			    mFlashDuration = duration == 0 ? 0 : (mFlashingTime + duration);
				return;
			}

			mFlashDuration = duration;

			StartCoroutine(ProcessFlash());
		}

		private IEnumerator ProcessFlash()
		{
			float alpha = 0f;
			mFlashingTime = 0;

			while (mFlashDuration == 0 || mFlashingTime < mFlashDuration) {
				// A triangle wave over each loop: with loopTime 1, t=0 gives white, t=0.25 gives a
				// half blend, and t=0.5 gives the full flash color.
				alpha = mFlashingTime / mFlashLoopTime;
				alpha = (alpha - (int) alpha) * 2;
				if (alpha > 1)
					alpha = 2 - alpha;
				alpha = 1 - alpha;
				
				cellSprite.color = Color.Lerp(mFlashColor, Color.white, alpha);
				     
				yield return null;
				
				mFlashingTime += Time.deltaTime;
			}

			mFlashingTime = -1;
			cellSprite.color = Color.white;
		}

		public void StopFlash()
		{
			// Moves the end just past the current time, so the loop exits at its next check and
			// restores white.
			mFlashDuration = mFlashingTime + 0.001f;
		}

		#endregion
	}
}
