// Stand-in for the Waps SDK's plugin calls: the offer wall and the pop-up ad show nothing (no ads here);
// getPointsAction hands the Waps wall's points to FileData.coinstring (see OfferWallManager).
public static class WapsManagerPlugin
{
	public static void offerShowAction()
	{
	}

	public static void popShowAction()
	{
	}

	public static void getPointsAction()
	{
		WapsManagerUnity.instance.QueryPoints();
	}
}
