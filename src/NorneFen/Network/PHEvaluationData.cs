/*
 * Fetches stored evaluation data for a name and type and keeps the latest response for each name
 * in a cache. Responses from this handler, PHEvaluation and PHEvaluationList all pass through
 * SetEvaluationData.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace NorneFen.Network {
	public class EvaluationDataRequest : PacketDataBase
	{
		public string Name;
		public int EvalType;
	}

	public class EvaluationDataResponse : ResponsePacketDataBase
	{
		public string Name;
		public string UserId;
		public int EvalType;
		public float SelfValue;
		public float AverageValue;
		public int Count;
		public DateTime RegDt;
	}

	public class PHEvaluationData : PacketHandler<EvaluationDataRequest,EvaluationDataResponse>
	{
		public static new PHEvaluationData instance { get { return PacketHandler<EvaluationDataRequest,EvaluationDataResponse>.instance as PHEvaluationData; } }
		
		public override int requestPacketType { get { return 55; } }
		public override int responsePacketType { get { return 56; } }
		/// <summary>
		/// Latest data per Name; nothing in this handler ever removes an entry.
		/// </summary>
		protected Dictionary<string,EvaluationDataResponse> mEvaluationData = new Dictionary<string, EvaluationDataResponse> ();

		public override bool OnReceive (RequestPacketBase<EvaluationDataRequest,EvaluationDataResponse> request, ResponsePacketBase<EvaluationDataRequest,EvaluationDataResponse> response)
		{

			SetEvaluationData(response.packetData);
			
			return true;
		}

		public void RequestEvaluationData (string name, int evalType)
		{
			RequestEvaluationData(name, evalType, null);
		}
		
		public void RequestEvaluationData (string name, int evalType, Action<EvaluationDataRequest,EvaluationDataResponse> onResponse)
		{
			
			RequestPacketBase<EvaluationDataRequest,EvaluationDataResponse> request = NewRequest (onResponse);

			request.packetData.Name = name;
			request.packetData.EvalType = evalType;

			network.SendRequest(request);
		}

		/// <summary>
		/// Replaces an existing entry or adds a new one, so the last response for a Name wins; a
		/// null Name makes the Dictionary throw ArgumentNullException.
		/// </summary>
		public void SetEvaluationData(EvaluationDataResponse response)
		{
			if(mEvaluationData.ContainsKey(response.Name))
			{
				mEvaluationData[response.Name] = response;
			}
			else
			{
				mEvaluationData.Add(response.Name, response);
			}
		}
	}
}
