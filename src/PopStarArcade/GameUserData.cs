/*
 * Holds the user's score and best score. Every change is pushed to DataManager so observers of the
 * DataObservable properties are updated, and each update does nothing when no DataManager exists.
 */
using NorneFen;

namespace PopStarArcade
{
	[System.Serializable]
	public class GameUserData : IDataContainer
	{
		private DataManager.DataClass mDataClass;
		private int mScore;
		private int mBestScore;
		
		public DataManager.DataClass dataClass
		{
			// Looked up once and cached when found; it stays null while no DataManager exists.
			get {
				if (mDataClass == null && DataManager.instance)
					mDataClass = DataManager.instance.GetDataClass(this);
				return mDataClass;
			}
		}
		
		public string[] dataNames
		{
			get { return dataClass.dataNames; }
		}
		
		public void UpdateData()
		{
			if (DataManager.instance)
				DataManager.instance.UpdateData(this);
		}
		
		public void UpdateData(string dataName)
		{
			if (DataManager.instance)
				DataManager.instance.UpdateData(this, dataName);
		}
		
		public void UpdateData(string dataName, object dataValue)
		{
			if (DataManager.instance)
				DataManager.instance.UpdateData(this, dataName, dataValue);
		}
		
		public void UpdateData(string dataName, double fromValue, double toValue, float delay, float duration)
		{
			if (DataManager.instance)
				DataManager.instance.UpdateData(this, dataName, fromValue, toValue, delay, duration);
		}
		
		[DataObservable]
		public int score
	    {
			get { return mScore; }
			set {
				mScore = value;
				
				// The best score follows the score upward only. With a best of 800 and a score set
				// to 950, the best becomes 950 and is notified before score.
				if (mScore > bestScore)
					bestScore = mScore;
				
				UpdateData("score", score);
			}
	    }
	    
	    [DataObservable]
	    public int bestScore {
	    	get { return mBestScore; }
			set {
				mBestScore = value;
				UpdateData("bestScore", bestScore);
			}
		}
	}
}
