using System.Collections.Generic;
using UnityEngine;

namespace NorneFen.UI
{
	/// <summary>
	/// Plays frames on the sprite of its object: the names in spriteNames, or the atlas sprites
	/// whose names start with prefix (in name order), whichever was set last.
	/// </summary>
	[RequireComponent(typeof(UISprite))]
	public class UIAnimation : MonoBehaviour
	{
		public int	framesPerSecond = 30;
		public bool	loop = true;

		[SerializeField] string		mPrefix = string.Empty;
		[SerializeField] string[]	mSpriteNames = new string[0];

		private List<string>	mFrames = new List<string>();
		private UISprite		mSprite;
		private float			mDelta;
		private int				mIndex;
		private bool			mActive = true;

		public string prefix { get { return mPrefix; } set { mPrefix = value; mSpriteNames = new string[0]; } }
		public string[] spriteNames { get { return mSpriteNames; } set { mSpriteNames = value; mPrefix = string.Empty; } }

		public bool isPlaying { get { return enabled && mActive; } }

		void Start()
		{
			Reset();
		}

		void Update()
		{
			if(!mActive || mFrames.Count == 0 || framesPerSecond <= 0) return;

			mDelta += Time.deltaTime;
			float rate = 1f / framesPerSecond;
			while(mActive && mDelta >= rate)
			{
				mDelta -= rate;
				if(mIndex + 1 < mFrames.Count) mIndex++;
				else if(loop) mIndex = 0;
				else mActive = false;
			}
			mSprite.spriteName = mFrames[mIndex];
		}

		/// <summary>
		/// Starts again from the first frame.
		/// </summary>
		public void Reset()
		{
			if(!mSprite) mSprite = GetComponent<UISprite>();
			mFrames.Clear();
			if(mSpriteNames.Length > 0)
			{
				mFrames.AddRange(mSpriteNames);
			}
			else if(!string.IsNullOrEmpty(mPrefix) && mSprite.atlas)
			{
				foreach(UISpriteData sprite in mSprite.atlas.spriteList)
				{
					if(sprite.name.StartsWith(mPrefix)) mFrames.Add(sprite.name);
				}
				mFrames.Sort();
			}
			mActive = true;
			mIndex = 0;
			mDelta = 0f;
			if(mFrames.Count > 0) mSprite.spriteName = mFrames[0];
		}
	}
}
