/*
 * Abstract base for storage flagged as Network. A save first updates the signed-in SNS user's
 * value and then goes to the subclass's SendString. A load reads that user value. Subclasses
 * report server replies to the storage manager through OnResponse.
 */
using UnityEngine;
using NorneFen.Network;
using NorneFen.SNS;

namespace NorneFen
{
	//----------------------------------------------------------------------------------------------------
	public abstract class DataStorageNetwork : DataStorage
	{
		//DataStorage Override
		//----------------------------------------------------------------------------------------------------
		public override DataStorageFlags storageFlags { get { return DataStorageFlags.Network; }}
		
		//----------------------------------------------------------------------------------------------------
		public override void SaveString(string key, string value, DataAccessLevel accessLevel)
		{
			if (ManagerLogic<SNSManager, Status>.instance != null && ManagerLogic<SNSManager, Status>.instance.selfUser != null)
			{
				DataStorageValue parsed = new DataStorageValue();
				// The user value is updated only when the raw string parses into a
				// DataStorageValue; an unparsable value still reaches SendString below.
				if (DataStorageValue.TryParseValue(value, ref parsed))
				{
					ManagerLogic<SNSManager, Status>.instance.selfUser[key] = parsed;
				}
			}
			SendString(key, value, accessLevel);
		}
		
		//----------------------------------------------------------------------------------------------------
		public override string LoadString(string key)
		{
			// With no SNS manager or no signed-in user this returns an empty string and does not
			// touch the user value.
			if (ManagerLogic<SNSManager, Status>.instance != null && ManagerLogic<SNSManager, Status>.instance.selfUser != null)
			{
				return ManagerLogic<SNSManager, Status>.instance.selfUser[key].rawData;
			}
			return string.Empty;
		}
		
		//----------------------------------------------------------------------------------------------------
		protected void OnResponse(string key, string value)
		{
			// Passing this storage as the source lets the manager tell which backend answered.
			ManagerBase<DataStorageManager>.instance.OnResponse(this, key, value);
		}
		
		
		public abstract void SendString(string key, string value, DataAccessLevel accessLevel);
		
		public abstract void RequestString(string key);
	}
	
}
