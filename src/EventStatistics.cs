/*
 * Wraps a data object in a signed statistics envelope and serializes it to JSON with fastJSON
 * inside the constructor, so GetJson only returns the stored string. The envelope takes the SNS
 * type and app name from their managers and builds Sig as an MD5 of all its fields joined
 * together.
 */
using System;
using System.Text;
using System.Reflection;

public class EventStatistics<T>
{
	string json;

	public EventStatistics( T data, int type , int packetId, string openId )
	{
		Statistics<T> statistics = new Statistics<T> (data, type, packetId , openId);
		
		json = fastJSON.JSON.Instance.ToJSON (statistics);
	}


	public string GetJson()
	{
		return json;
	}
}

public class Statistics<T>
{
	public T StatisticsData;
	public int Type;
	public int PacketId;
	public string SNS;
	public string GameName;
	public string UserId;
	public int SessionId;
	public string Sig;
	public int TimeStamp;
	
	StringBuilder strBuidler = new StringBuilder();
	
	public Statistics( T data, int type , int packetId, string openId)
	{
		StatisticsData = data;
		Type = type;
		PacketId = packetId;
		SNS = NorneFen.ManagerLogic<NorneFen.SNS.SNSManager, NorneFen.SNS.Status>.instance.snsType;
		GameName = NorneFen.ManagerBase<NorneFen.AppManager>.instance.appName;
		UserId =  openId;
		SessionId = 0;
		// UnityEngine.Random.Range with int bounds excludes the upper bound, so the stamp lies
		// between 0 and Int32.MaxValue - 1.
		TimeStamp = UnityEngine.Random.Range(0 , Int32.MaxValue);
		
		Type thisType = typeof(T);
		object instance = Activator.CreateInstance(thisType);
		
		PropertyInfo[] pinfos = thisType.GetProperties(BindingFlags.Public | BindingFlags.Instance);
		
		// Property values are appended in reflection order, and a null value appends nothing.
		foreach( PropertyInfo pinfo in pinfos)
		{
			UnityEngine.Debug.Log (pinfo.GetValue(data , null) );
			strBuidler.Append(pinfo.GetValue(data , null));
		}
		
		Sig = strBuidler.ToString() + Type + PacketId + SNS + GameName + UserId + SessionId + TimeStamp.ToString() + GameConfig.GetMD5Hash(GameConfig.mStaticKeySrc) ;
		
		Sig = GameConfig.GetMD5Hash(Sig);

		strBuidler.Remove(0, strBuidler.Length);
	}
}
