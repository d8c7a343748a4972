using System.Collections.Generic;
using UnityEngine;

namespace NorneFen.UI
{
	/// <summary>
	/// A pad that moves its registered movers when dragged: each drag step is passed as a part of
	/// the screen, with the sum since the press.
	/// </summary>
	public class UIBtnDragPad : MonoBehaviour
	{
		private List<IDragMover>	mMovers = new List<IDragMover>();
		private Vector2				mDragSum;

		public void RegisterMover(IDragMover mover)
		{
			if(!mMovers.Contains(mover)) mMovers.Add(mover);
		}

		public void UnregisterMover(IDragMover mover)
		{
			mMovers.Remove(mover);
		}

		void OnPress(bool pressed)
		{
			if(pressed) mDragSum = Vector2.zero;
		}

		void OnDrag(Vector2 delta)
		{
			delta = new Vector2(delta.x / Screen.width, delta.y / Screen.height);
			mDragSum += delta;
			foreach(IDragMover mover in mMovers.ToArray())
			{
				mover.OnMovePad(delta, mDragSum);
			}
		}
	}
}
