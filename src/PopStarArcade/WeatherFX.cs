using UnityEngine;

namespace PopStarArcade {
	[System.Serializable]
	public class WeatherFX : GameFX {
		public WeatherEffect weather;
		public PSAParticleCollision collision;
		public int scorePerSecond = 100;
		[System.NonSerialized] public int score = 0;
		
		protected override void OnPlay() {
			base.OnPlay();
			if(collision != null) {
				// The per-second score is split into per-unit points with integer division; 100 at
				// 30 units per second gives 3.
				collision.unitScore = (int)(scorePerSecond / collision.unitPerSecond);
			}
		}
		protected override void OnStop() {
			// Ending the weather settles its score and restores the default background, so any
			// Stop call also does both.
			base.OnStop();
			// 넘어간 뒤 다음 날씨 FX에 영향을 잘못 끼칠 수 있으니 마무리
			GameFXManager.instance.PlayWeatherScore();
			
			// 기본 배경으로 복귀
			GameFXManager.instance.PlayDefaultWeather();
		}
	}
}
