using System;
using UnityEngine;
using NorneFen;

namespace PopStarArcade {
	/// <summary>
	/// The hearts a game costs. One heart comes back every regeneration minutes, counted from
	/// startTime, until there are maxCount.
	/// </summary>
	public class HeartItem : ItemTemplate {
		public int			maxCount = 5;
		public float		regeneration = 10f;

		/// <summary>
		/// Saved with the item counts, so hearts also come back while the game is closed.
		/// </summary>
		[NonSerialized]
		public DateTime		startTime = Clock.UtcNow;

		protected virtual void Update() {
			SingleTypeItem<HeartItem> heart = ItemManager.instance.heartItem;
			TimeSpan period = TimeSpan.FromMinutes(regeneration);
			// A full stock keeps the clock at now, so the first heart spent takes a whole period.
			if (heart.itemCount >= maxCount || period <= TimeSpan.Zero) {
				startTime = Clock.UtcNow;
				return;
			}
			long regained = (Clock.UtcNow - startTime).Ticks / period.Ticks;
			if (regained <= 0) return;
			// The clock moves first, so the save that the count triggers holds the new time.
			startTime += TimeSpan.FromTicks(period.Ticks * regained);
			heart.itemCount = (int)Math.Min(maxCount, heart.itemCount + regained);
		}
	}
}
