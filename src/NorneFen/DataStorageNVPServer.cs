/*
 * Network storage backend that turns saves into a self-data upload request and loads into a
 * self-data fetch request. While the component is enabled, it listens for login and then replays
 * each self-data entry's raw string through OnResponse.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using NorneFen.Network;
using NorneFen;

namespace NorneFen
{
	public class DataStorageNVPServer : DataStorageNetwork
	{
		protected virtual void OnEnable()
		{
			try
			{
				// A failed registration is logged rather than thrown, so enabling the component is
				// not aborted.
				ManagerLogic<LoginManager, LoginStatus>.instance.onLoggedIn.Add(OnLoggedIn);
			}
			catch (Exception ex)
			{
				Logger.LogException(ex);
			}
		}
		
		protected virtual void OnDisable()
		{
			ManagerLogic<LoginManager, LoginStatus>.instance.onLoggedIn.Remove(OnLoggedIn);
		}
		
		private void OnLoggedIn()
		{
			var selfData = PHSelfData.instance.selfData;
			foreach (var sd in selfData)
			{
				OnResponse(sd.Key, sd.Value.rawData);
			}
		}
		
		public override void SendString(string key, string value, DataAccessLevel accessLevel)
		{
			PHUploadSelfData.instance.RequestUploadSelfData(key, value, (int)accessLevel);
		}
		
		public override void RequestString(string key)
		{
			PHSelfData.instance.RequestSelfData(key);
			
		}
	}
}
