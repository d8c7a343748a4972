// Stand-in for the DianRu offer-wall SDK's Unity wrapper: DisplayDianRuAdWall shows nothing (no ads here); DQueryPoint
// hands the wall's points to FileData.coinstring (see OfferWallManager).
public class DianRuManagerUnity : OfferWallManager<DianRuManagerUnity>
{
	public void DisplayDianRuAdWall()
	{
	}

	public void DQueryPoint()
	{
		QueryPoints();
	}
}
