// Stand-in for the Limei (immob) offer-wall SDK's Unity wrapper: RequestImmobView shows nothing (no ads here); ImmobScoreQuery
// hands the wall's points to FileData.coinstring (see OfferWallManager).
public class LimeiManagerUnity : OfferWallManager<LimeiManagerUnity>
{
	public void RequestImmobView()
	{
	}

	public void ImmobScoreQuery()
	{
		QueryPoints();
	}
}
