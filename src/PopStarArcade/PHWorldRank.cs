using UnityEngine;
using NorneFen.SNS;
using NorneFen.Network;
using NorneFen;
using NorneFen.UI;

namespace PopStarArcade
{
public class WorldRankRequest : PacketDataBase
{
	public int MaxScore;
	
}

public class WorldRankResponse : ResponsePacketDataBase
{
	public int MaxScore;
	public int Rank;
	public int Count;
	
}


/// <summary>
/// Handler for the world-rank exchange. It pairs WorldRankRequest with WorldRankResponse under the
/// WorldRank and WorldRankRet packet types.
/// </summary>
public class PHWorldRank : PacketHandler<WorldRankRequest, WorldRankResponse>
{
	///<summary>
	/// 싱글톤
	///</summary>
	public static PHWorldRank instance {
		// The shared base instance is cast to this type. The result is null if the base instance
		// is of a different handler type.
		get { return PacketHandler<WorldRankRequest, WorldRankResponse>.instance as PHWorldRank; }
	}
	
	///<summary>
	/// 요청 패킷 종류 식별자
	///</summary>
	public override int requestPacketType {
		get { return (int)PacketType.RequestWorldRank; }
	}
	
	///<summary>
	/// 응답 패킷 종류 식별자
	///</summary>
	public override int responsePacketType {
		get { return (int)PacketType.RequestWorldRankResult; }
	}
	
	///<summary>
	/// 응답 패킷 수신 처리부
	///</summary>
	public override bool OnReceive(
			RequestPacketBase<WorldRankRequest, WorldRankResponse> request, 
			ResponsePacketBase<WorldRankRequest, WorldRankResponse> response)
	{
		// The response is accepted as is. Callers read the rank and count through their own
		// onResponse callback.
		return true;
	}
	
	///<summary>
	/// 요청 보내기
	///</summary>
	public void RequestWorldRank(int MaxScore)
	{
		RequestWorldRank(MaxScore, null);
	}
		
	///<summary>
	/// 요청 보내기
	///</summary>
	public void RequestWorldRank(int MaxScore,
		System.Action<WorldRankRequest, WorldRankResponse> onResponse)
	{
		// The callback goes with the request. The overload without a callback passes null, so no
		// one is notified.
		var request = NewRequest(onResponse);
		request.packetData.MaxScore = MaxScore;
		network.SendRequest(request);
	}
			
}


}
