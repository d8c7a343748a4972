/*
 * Local storage backend that keeps strings in Unity PlayerPrefs under keys namespaced by app name,
 * SNS type and user id, so each signed-in account gets its own local values.
 */
using UnityEngine;
using NorneFen.SNS;

namespace NorneFen
{
	//----------------------------------------------------------------------------------------------------
	public class DataStoragePlayerPrefs : DataStorage
	{
		//DataStorageBase Override
		//----------------------------------------------------------------------------------------------------
		public override DataStorageFlags storageFlags { get { return DataStorageFlags.Local; } }
		
		//----------------------------------------------------------------------------------------------------
		public static string MakeKey(string key)
		{
			// Builds appName[/snsType][/selfId]/key. For example, appName App logged in with type
			// T and id 42 and key score gives App/T/42/score; with neither type nor id set it
			// gives App/score.
			string appName = ManagerBase<AppManager>.instance.appName;
			string snsType = (ManagerLogic<SNSManager, Status>.instance.IsLoggedIn() == true) ? ManagerLogic<SNSManager, Status>.instance.snsType : string.Empty;
			// The id is read whether or not the user is logged in, so it is appended whenever it
			// is non-empty.
			string snsID = ManagerLogic<SNSManager, Status>.instance.selfId;
			
			if (string.IsNullOrEmpty(snsType) == false)
				appName += "/" + snsType;
			
			if (string.IsNullOrEmpty(snsID) == false)
				appName += "/" + snsID;
			
			appName += "/" + key;
			return appName;
		}
		
		//----------------------------------------------------------------------------------------------------
		public override void SaveString(string key, string value, DataAccessLevel accessLevel)
		{
			key = MakeKey(key);
			PlayerPrefs.SetString(key, value);
		}
		
		//----------------------------------------------------------------------------------------------------
		public override string LoadString(string key)
		{
			key = MakeKey(key);
			string value = PlayerPrefs.GetString(key);
			return value;
		}
	}
	
}
