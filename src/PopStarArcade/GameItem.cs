using System.Collections;
using UnityEngine;
using NorneFen;
using NorneFen.GGame;
using NorneFen.Util;

namespace PopStarArcade {
	/// <summary>
	/// An item used on the board during play, from the item bar: undo, shuffle, hammer or paint.
	/// Items that need a cell are used on the cell under their cursor.
	/// </summary>
	public class GameItem : ItemTemplate {
		public GameItemFunction		itemFunction;
		public bool					needCell;
		public PSACellCursor		cursor;
		public GameFX2				useFX = new GameFX2();
		public GameFX2				loopFX = new GameFX2();

		public PSAGrid.ShuffleType	shuffleType = PSAGrid.ShuffleType.Replace;
		public float				shuffleDuration = 1f;
		public AudioClip			shuffleClip;
		/// <summary>
		/// The colour picker that paint opens.
		/// </summary>
		public UIDlgSelectPainter	painterDialog;

		/// <summary>
		/// Usable only while the stage plays on a settled board; undo also needs a pop to take
		/// back. Tilt and Refresh do nothing in this game, so they are never usable.
		/// </summary>
		public bool isUsable {
			get {
				PSALogic logic = PSALogic.instance;
				if (!logic || logic.status != GameLogicStatus.Playing || logic.isPopping || logic.gameGrid.isBusy) {
					return false;
				}
				switch (itemFunction) {
				case GameItemFunction.Undo:
					return logic.canUndo && !logic.undoing;
				case GameItemFunction.Shuffle:
				case GameItemFunction.Hammer:
				case GameItemFunction.Paint:
					return true;
				}
				return false;
			}
		}

		public void UseItem(PSACellInfo cellInfo) {
			PSALogic logic = PSALogic.instance;
			switch (itemFunction) {
			case GameItemFunction.Undo:
				logic.UndoGameActions();
				break;
			case GameItemFunction.Shuffle:
				logic.gameGrid.ShuffleCells(shuffleType, Random.Range(0, int.MaxValue), shuffleDuration, shuffleClip);
				break;
			case GameItemFunction.Hammer:
				// The cell pops alone, so it scores nothing.
				logic.StartCoroutine(logic.ProcessPopCells(cellInfo, true));
				break;
			case GameItemFunction.Paint:
				logic.StartCoroutine(ProcessPaint(cellInfo));
				break;
			}
		}

		IEnumerator ProcessPaint(PSACellInfo cellInfo) {
			UIDlgSelectPainter dialog = Generic.OpenDialog(painterDialog);
			while (dialog && !dialog.done) {
				yield return null;
			}
			if (!dialog) {
				yield break;
			}
			// Star type 0 is a cancel, which leaves the cell as it was.
			if (dialog.starType > 0) {
				cellInfo.starType = dialog.starType;
				PSALogic.instance.checkGameEnd = true;
			}
			dialog.CloseDialog();
		}
	}
}
