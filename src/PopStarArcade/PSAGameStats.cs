/*
 * Holds player statistics such as game and stage counts, best scores, streak fields and averages.
 * Change notifications and observer registration go through the DataManager singleton, and each
 * such call is silently skipped when no DataManager instance exists. CalculateAverage rebuilds the
 * four averages from a list of game logs, averaging per-game totals and per-stage ratios over the
 * number of games.
 */
using System;
using System.Collections.Generic;

using NorneFen;
using NorneFen.Util;

namespace PopStarArcade {
//-------------------------------------------------------------
public class PSAGameStats : IDataContainer {

	public static readonly int	STATS_VERSION = 1;
	
	private DataManager.DataClass	mDataClass;

	public virtual DataManager.DataClass dataClass {
		get {
			// Looked up once and cached, so it stays null while no DataManager exists.
			if (mDataClass == null && ManagerBase<DataManager>.instance) {
				mDataClass = ManagerBase<DataManager>.instance.GetDataClass(this);
			}
			return mDataClass;
		}
	}
	
	public virtual string[] dataNames {
		get { return dataClass.dataNames; }
	}
	
	public virtual void UpdateData () {
		if (ManagerBase<DataManager>.instance) {
			ManagerBase<DataManager>.instance.UpdateData(this);
		}
	}

	public virtual void UpdateData (string dataName) {
		if (ManagerBase<DataManager>.instance) {
			ManagerBase<DataManager>.instance.UpdateData(this, dataName);
		}
	}

	public virtual void UpdateData (string dataName, object dataValue) {
		if (ManagerBase<DataManager>.instance) {
			ManagerBase<DataManager>.instance.UpdateData(this, dataName, dataValue);
		}
	}

	public virtual void UpdateData (string dataName, double fromValue, double toValue, float delay, float duration) {
		if (ManagerBase<DataManager>.instance) {
			ManagerBase<DataManager>.instance.UpdateData(this, dataName, fromValue, toValue, delay, duration);
		}
	}

	public virtual void RegisterObserver (string dataName, IDataObserver dataObserver) {
		if (ManagerBase<DataManager>.instance) {
			ManagerBase<DataManager>.instance.RegisterObserver(this, dataName, dataObserver);
		}
	}
	
	public virtual void UnregisterObserver (string dataName, IDataObserver dataObserver) {
		if (ManagerBase<DataManager>.instance) {
			ManagerBase<DataManager>.instance.UnregisterObserver(this, dataName, dataObserver);
		}
	}


	public int		statsVersion;
	
	public int		playedGames;
	public int		endedGames;
	
	public int		playedStages;

	[DataObservable]
	public int		maxScore;
	[DataObservable]
	public int		maxStageScore;
	[DataObservable]
	public int		maxPops;
	public int		maxWeatherScore;
	
	public int		allClears;
	public int		maxAllClears;
	
	public DateTime	lastPlayDate;
	public int		contPlayDates;
	public int		contAllClears;
	public int		allClearStageSeq;

	public float	averageScore;
	public float	averageStageScore;
	public float	averageRests;
	public float	averageAllClears;

	//----------------------------------------------------------------------
	public void CalculateAverage (List<PSAGameLog> gameLogs) {
		// clear averages
		averageScore = 0;
		averageStageScore = 0;
		averageRests = 0;
		averageAllClears = 0;
		// With no logs all averages stay zero, which also keeps the divisions below from dividing
		// by zero.
		if (gameLogs.Count == 0)
			return;
		
		// sum all logs
		foreach (PSAGameLog gameLog in gameLogs) {
			// fix bug
			if (gameLog.stages == 0) gameLog.stages = 1;
			
			// increse average for logs
			averageScore		+= gameLog.score;
			// Per-stage ratios divide by the log's stage count, which the loop raises to 1 when it
			// is zero and writes back into the log; for example, score 3000 over 3 stages adds
			// 1000.
			averageStageScore	+= (float)gameLog.score / gameLog.stages;
			averageRests		+= (float)gameLog.rests / gameLog.stages;
			averageAllClears	+= (float) gameLog.allClears / gameLog.stages;
		}
		// calculate final average
		averageScore /= gameLogs.Count;
		// Ratios are averaged over games, not stages: logs of 1000 in 1 stage and 3000 in 3 stages
		// give averageStageScore (1000+1000)/2 = 1000 and averageScore 2000.
		averageStageScore /= gameLogs.Count;
		averageRests /= gameLogs.Count;
		averageAllClears /= gameLogs.Count;
	}
}

}
