/*
 * Declares a callback delegate that takes a PoolableObject.
 */
namespace HTMLEngine {
internal delegate void ObjectPoolHandler(PoolableObject obj);
}
