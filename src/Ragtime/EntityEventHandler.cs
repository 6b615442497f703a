/*
 * Declares a callback type that receives a single entity of reference type E.
 */
namespace Ragtime
{
	public delegate void EntityEventHandler<E>(E entity) where E : class;
}
