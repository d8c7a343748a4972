// Stand-in for HTMLEngine's PoolableObject: src/HTMLEngine/IFEngine.cs only names it in a delegate's
// signature, so it has no members.
namespace HTMLEngine
{
	public abstract class PoolableObject
	{
	}
}
