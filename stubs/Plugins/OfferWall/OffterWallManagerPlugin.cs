// Stand-in for the offer-wall plugin's connection check: whether the device reaches the internet.
using UnityEngine;

public static class OffterWallManagerPlugin
{
	public static bool isConnectionInternet()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}
}
