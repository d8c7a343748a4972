/*
 * Chooses the sprite name shown on the attached UISprite for one board cell. Each of the three
 * properties calls Refresh only when its value actually changes. Weather cells take their sprite
 * from the weather table, and every other cell type takes it from the star table, indexed by
 * starType.
 */
using UnityEngine;

namespace PopStarArcade
{
	public class UICellType : MonoBehaviour
	{
		public	string[]			normalCellNames = new string[]
		{
			string.Empty,
			"Icon_Block_Blue",
			"Icon_Block_Green",
			"Icon_Block_Purple",
			"Icon_Block_Red",
			"Icon_Block_Yellow",
		};
		public	string[]			weatherCellNames = new string[]
		{
			string.Empty,
			"Block_Icon_Rain",
			"Block_Icon_Snow",
		};
		
		private	GameCellType		mCellType = 0;
		public GameCellType			cellType
		{
			get { return mCellType; }
			set
			{
				if (mCellType != value)
				{
					mCellType = value;
					Refresh();
				}
			}
		}
		
		private	int					mStarType = 0;
		public int starType
		{
			get { return mStarType; }
			set
			{
				if (mStarType != value)
				{
					mStarType = value;
					Refresh();
				}
			}
		}
		
		private	WeatherEffect		mWeather = 0;
		public WeatherEffect weather
		{
			get { return mWeather; }
			set
			{
				if (mWeather != value)
				{
					mWeather = value;
					Refresh();
				}
			}
		}
		
		private	UISprite			spriteCell = null;
		
		// Use this for initialization
		void	Awake()
		{
			if (!spriteCell)
			{
				spriteCell = GetComponent<UISprite>();
			}
		}
		
		public void	Refresh()
		{
			// If a property is set before Awake has found the sprite, the value is stored but
			// nothing is drawn; a later change or an explicit Refresh call is needed.
			if (!spriteCell)
			{
				return;
			}
			
			if (cellType == GameCellType.Weather)
			{
				// A weather cell whose weather is None still shows the rain sprite.
				spriteCell.spriteName = (weather == WeatherEffect.None) ? weatherCellNames[(int)WeatherEffect.Rain] : weatherCellNames[(int)weather];
			}
			else
			{
				// starType is used directly as the index: 0 gives the empty name, and 1 to 5 give
				// the block sprites.
				spriteCell.spriteName = normalCellNames[starType];
			}
		}
	}
}
