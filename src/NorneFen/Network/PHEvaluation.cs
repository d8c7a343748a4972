/*
 * Submits an evaluation value for a name and type. The response reuses the evaluation-data layout,
 * and the handler copies it into PHEvaluationData's cache, replacing any entry for that name.
 */
using UnityEngine;
using System;

namespace NorneFen.Network {
	public class EvaluationRequest : PacketDataBase
	{
		public string Name;
		public int EvalType;
		public float EvalValue;
	}

	public class EvaluationResponse : EvaluationDataResponse
	{

	}

	public class PHEvaluation : PacketHandler<EvaluationRequest,EvaluationResponse>
	{
		public static new PHEvaluation instance { get { return PacketHandler<EvaluationRequest,EvaluationResponse>.instance as PHEvaluation; } }
		
		public override int requestPacketType { get { return 53; } }
		public override int responsePacketType { get { return 54; } }
		
		public override bool OnReceive (RequestPacketBase<EvaluationRequest,EvaluationResponse> request, ResponsePacketBase<EvaluationRequest,EvaluationResponse> response)
		{

			// Goes through the PHEvaluationData singleton, so that handler's instance must exist
			// before this response arrives.
			PHEvaluationData.instance.SetEvaluationData(response.packetData);
			
			return true;
		}

		public void RequestEvaluation (string name, int evalType, float evalVale)
		{
			RequestEvaluation(name, evalType, evalVale, null);
		}
		
		public void RequestEvaluation (string name, int evalType, float evalVale, Action<EvaluationRequest,EvaluationResponse> onResponse)
		{
			
			// The callback, when given, gets the request and response once the response is
			// processed.
			RequestPacketBase<EvaluationRequest,EvaluationResponse> request = NewRequest (onResponse);

			request.packetData.Name = name;
			request.packetData.EvalType = evalType;
			request.packetData.EvalValue = evalVale;

			network.SendRequest(request);
		}
	}
}
