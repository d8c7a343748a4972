/*
 * Records which of five star types the player picked, or 0 on cancel, and raises done for callers
 * that poll done and starType. Nothing in the class sets done back to false.
 */
using UnityEngine;
using NorneFen;
using NorneFen.UI;

namespace PopStarArcade
{
	// 이펙트에 필요한 UI
	public class UIDlgSelectPainter : UIDialogBase
	{
		// Properties
		public bool				done {
			get { return mDone; }
		}

		public int				starType {
			get { return mStarType; }
		}

		// Date members
		private bool			mDone	= false;
		private int				mStarType	= 0;

		/**
		 * Monobehaviour methods.
		 */
		protected override void Start()
		{
			base.Start();
		}

		public void OnCanceled()
		{
			// Cancel reports 0, the same value starType holds before any choice, so only done
			// tells a cancel from no answer yet.
			mStarType	= 0;
			mDone		= true;
		}

		public void OnStar1()
		{
			mStarType	= 1;
			mDone		= true;
		}

		public void OnStar2()
		{
			mStarType	= 2;
			mDone		= true;
		}

		public void OnStar3()
		{
			mStarType	= 3;
			mDone		= true;
		}

		public void OnStar4()
		{
			mStarType	= 4;
			mDone		= true;
		}

		public void OnStar5()
		{
			mStarType	= 5;
			mDone		= true;
		}
	}
}
