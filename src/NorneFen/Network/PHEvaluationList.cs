/*
 * Requests a list of evaluation entries for a type, sending Order, Start and Count as given, and
 * merges every returned entry into PHEvaluationData's cache.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace NorneFen.Network {
	public class EvaluationListRequest : PacketDataBase
	{
		public int EvalType;
		public int Order;
		public int Start;
		public int Count;
	}

	public class EvaluationListResponse : ResponsePacketDataBase
	{
		public List<EvaluationDataResponse> Datas;
	}

	public class PHEvaluationList : PacketHandler<EvaluationListRequest,EvaluationListResponse>
	{
		public static new PHEvaluationList instance { get { return PacketHandler<EvaluationListRequest,EvaluationListResponse>.instance as PHEvaluationList; } }
		
		public override int requestPacketType { get { return 57; } }
		public override int responsePacketType { get { return 58; } }
		
		public override bool OnReceive (RequestPacketBase<EvaluationListRequest,EvaluationListResponse> request, ResponsePacketBase<EvaluationListRequest,EvaluationListResponse> response)
		{
			// A response without Datas is still accepted. Entries are merged in list order, so if
			// two share a Name, the later one is the one left in the cache.
			if(response.packetData.Datas != null)
			{
				foreach(EvaluationDataResponse data in response.packetData.Datas)
				{
					PHEvaluationData.instance.SetEvaluationData(data);
				}
			}

			return true;
		}

		public void RequestEvaluationList (int evalType, int order, int start, int count)
		{
			RequestEvaluationList(evalType, order, start, count, null);
		}
		
		public void RequestEvaluationList (int evalType, int order, int start, int count, Action<EvaluationListRequest,EvaluationListResponse> onResponse)
		{
			
			RequestPacketBase<EvaluationListRequest,EvaluationListResponse> request = NewRequest (onResponse);

			request.packetData.EvalType = evalType;
			request.packetData.Order = order;
			request.packetData.Start = start;
			request.packetData.Count = count;

			network.SendRequest(request);
		}
	}
}
