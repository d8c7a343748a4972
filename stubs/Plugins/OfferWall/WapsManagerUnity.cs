// Stand-in for the Waps (wanpu) offer-wall SDK's Unity wrapper; its actions are WapsManagerPlugin's static
// methods (see OfferWallManager for the points).
public class WapsManagerUnity : OfferWallManager<WapsManagerUnity>
{
}
