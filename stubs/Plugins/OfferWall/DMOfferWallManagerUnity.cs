// Stand-in for the Domob (duomeng) offer-wall SDK's Unity wrapper: DisplayDMOfferWall shows nothing (no ads here); CheckPoint
// hands the wall's points to FileData.coinstring (see OfferWallManager).
public class DMOfferWallManagerUnity : OfferWallManager<DMOfferWallManagerUnity>
{
	public void DisplayDMOfferWall()
	{
	}

	public void CheckPoint()
	{
		QueryPoints();
	}
}
