/*
 * Draws the background tile of a grid cell. A cell that has a record and is not void shows only
 * its centre sprite and hides all corner pieces. A void or missing cell becomes a border piece
 * instead. Its eight neighbours are checked with IsVoidCell, and each of its four corner sprites
 * is shown when either adjoining side neighbour or the diagonal between them is non-void. Each
 * visible corner then picks a sprite name from which of its two sides are solid, so the void area
 * gets outlined where it meets playable cells.
 */
using NorneFen.UI;
using UnityEngine;

namespace NorneFen.GGame
{
	public class GameCellBack : UIGridItemBack
	{
		public GameGrid gameGrid;
		public UISprite spriteCenter;
		public UISprite spriteUpRight;
		public UISprite spriteDownRight;
		public UISprite spriteDownLeft;
		public UISprite spriteUpLeft;

		/// <summary>
		/// The underscore names are used when both sides next to a corner are non-void. The names
		/// ending in 2 are used when only the diagonal neighbour is non-void. The plain Up, Down,
		/// Left and Right names are used when exactly one side is non-void.
		/// </summary>
		string _upRightName = "Up_Right";
		string _downRightName = "Down_Right";
		string _downLeftName = "Down_Left";
		string _upLeftName = "Up_Left";
		string upRightName = "Up_Right2";
		string downRightName = "Down_Right2";
		string downLeftName = "Down_Left2";
		string upLeftName = "Up_Left2";
		string upName = "Up";
		string downName = "Down";
		string leftName = "Left";
		string rightName = "Right";
		
		public GameCellInfo cellInfo
		{
			get { return itemData as GameCellInfo; }
		}
		
		protected override void InitBack()
		{
			gameGrid = mGrid as GameGrid;
			if(cellInfo == null || cellInfo.isVoid)
			{
				spriteCenter.gameObject.SetActive(false);

				bool up = !gameGrid.IsVoidCell(row - 1, column);
				bool upRight = !gameGrid.IsVoidCell(row - 1, column + 1);
				bool right = !gameGrid.IsVoidCell(row, column + 1);
				bool downRight = !gameGrid.IsVoidCell(row + 1, column + 1);
				bool down = !gameGrid.IsVoidCell(row + 1, column);
				bool downLeft = !gameGrid.IsVoidCell(row + 1, column - 1);
				bool left = !gameGrid.IsVoidCell(row, column - 1);
				bool upLeft = !gameGrid.IsVoidCell(row - 1, column - 1);
				
				// A corner shows if any neighbour touching it is non-void. For example, a void
				// cell whose only solid neighbour is the one above shows both upper corners, each
				// with the Up sprite, and hides both lower corners.
				bool cornerUpRight = up || right || upRight;
				bool cornerDownRight = down || right || downRight;
				bool cornerDownLeft = down || left || downLeft;
				bool cornerUpLeft = up || left || upLeft;

				spriteUpRight.gameObject.SetActive(cornerUpRight);
				spriteDownRight.gameObject.SetActive(cornerDownRight);
				spriteDownLeft.gameObject.SetActive(cornerDownLeft);
				spriteUpLeft.gameObject.SetActive(cornerUpLeft);
				
				if(cornerUpRight)
				{
					// Checks run in this order: neither side solid means only the diagonal is
					// solid; one solid side picks the straight edge named after that side; both
					// sides solid picks the underscore name. The other three corners repeat this
					// with their own sides.
					if(!up && !right)
						spriteUpRight.spriteName = upRightName;
					else if(!up)
						spriteUpRight.spriteName = rightName;
					else if(!right)
						spriteUpRight.spriteName = upName;
					else
						spriteUpRight.spriteName = _upRightName;
				}

				if(cornerDownRight)
				{
					if(!down && !right)
						spriteDownRight.spriteName = downRightName;
					else if(!down)
						spriteDownRight.spriteName = rightName;
					else if(!right)
						spriteDownRight.spriteName = downName;
					else
						spriteDownRight.spriteName = _downRightName;
				}

				if(cornerDownLeft)
				{
					if(!down && !left)
						spriteDownLeft.spriteName = downLeftName;
					else if(!down)
						spriteDownLeft.spriteName = leftName;
					else if(!left)
						spriteDownLeft.spriteName = downName;
					else
						spriteDownLeft.spriteName = _downLeftName;
				}

				if(cornerUpLeft)
				{
					if(!up && !left)
						spriteUpLeft.spriteName = upLeftName;
					else if(!up)
						spriteUpLeft.spriteName = leftName;
					else if(!left)
						spriteUpLeft.spriteName = upName;
					else
						spriteUpLeft.spriteName = _upLeftName;
				}
			}
			else
			{
				spriteCenter.gameObject.SetActive(true);
				spriteUpRight.gameObject.SetActive(false);
				spriteDownRight.gameObject.SetActive(false);
				spriteDownLeft.gameObject.SetActive(false);
				spriteUpLeft.gameObject.SetActive(false);
			}
		}
	}
}
