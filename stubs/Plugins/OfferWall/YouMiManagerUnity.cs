// Stand-in for the YouMi offer-wall SDK's Unity wrapper: OpenWall shows nothing (no ads here); QueryPoint
// hands the wall's points to FileData.coinstring (see OfferWallManager).
public class YouMiManagerUnity : OfferWallManager<YouMiManagerUnity>
{
	public void OpenWall()
	{
	}

	public void QueryPoint()
	{
		QueryPoints();
	}
}
