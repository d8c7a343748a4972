/*
 * Login progress states across the SNS and server steps, including failure states.
 */
using UnityEngine;

namespace NorneFen {
public enum LoginStatus {
	None,

	InitializingSNS,
	InitializedSNS,
	
	LogginInSNS,
	DownloadingSNS,
	LoggedInSNS,
	
	SNSFailed,
	
	ConnectingServer,
	ConnectingServerFailed,
	
	DownloadingServer,
	DownloadingServerFailed,
	
	Done,
	Failed,
	
	ClearedLogin,
	
	/// <summary>
	/// Max is 14, the number of states declared before it.
	/// </summary>
	Max
}
}
