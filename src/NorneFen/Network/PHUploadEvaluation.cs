/*
 * Uploads an evaluation naming a Name, UserId and EvalType, using request and response types 53
 * and 54; the response is empty and the handler accepts it as is.
 */
using UnityEngine;
using System;

namespace NorneFen.Network {
	public class UploadEvaluationRequest : PacketDataBase
	{
		public string Name;
		public string UserId;
		public int EvalType;
	}

	public class UploadEvaluationResponse : ResponsePacketDataBase
	{
	}

	public class PHUploadEvaluation : PacketHandler<UploadEvaluationRequest,UploadEvaluationResponse>
	{
		public static new PHUploadEvaluation instance { get { return PacketHandler<UploadEvaluationRequest,UploadEvaluationResponse>.instance as PHUploadEvaluation; } }
		
		public override int requestPacketType { get { return 53; } }
		public override int responsePacketType { get { return 54; } }
		
		public override bool OnReceive (RequestPacketBase<UploadEvaluationRequest,UploadEvaluationResponse> request, ResponsePacketBase<UploadEvaluationRequest,UploadEvaluationResponse> response)
		{
			// Returning true clears the pending request in NetworkManager; callers that need the
			// outcome pass onResponse.
			return true;
		}

		public void RequestUploadEvaluation (string name, string userId, int evalType)
		{
			RequestUploadEvaluation(name, userId, evalType, null);
		}
		
		public void RequestUploadEvaluation (string name, string userId, int evalType, Action<UploadEvaluationRequest,UploadEvaluationResponse> onResponse)
		{
			
			RequestPacketBase<UploadEvaluationRequest,UploadEvaluationResponse> request = NewRequest (onResponse);

			request.packetData.Name = name;
			request.packetData.UserId = userId;
			request.packetData.EvalType = evalType;

			network.SendRequest(request);
		}
	}
}
