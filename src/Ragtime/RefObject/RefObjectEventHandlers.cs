/*
 * Delegates for reference object events. Reference parameters must be structs and entities must be
 * classes. Old values, owners and diffs arrive as Func callbacks, so a handler gets them by
 * calling the callback.
 */
using System;
using Ragtime.Metadata;

namespace Ragtime.RefObject
{
	public delegate void DeleteEventHandler<R, V>(R @ref, Func<V> getOld) where R : struct where V : class;
	public delegate void NewEventHandler<R, E>(E entity, R sourceRef) where R : struct where E : class;
	public delegate void StoreSlaveEventHandler<R>(R masterRef, IRefObject slaveEntity) where R : struct;
	public delegate void ValidateEventHandler<E>(E entity, Func<E> getOld, Func<EntityDiff> getDiff) where E : class;
	/// <summary>
	/// The owner must implement IRefObject and the old value must implement ITrait.
	/// </summary>
	public delegate void DeleteTraitEventHandler<R, O, T>(R ownerRef, Func<O> getOwner, Func<T> getOld) where R : struct where O : class, IRefObject where T : class, ITrait;
	public delegate void TransitionEventHandler<T>(T entity, Transition transition) where T : class;
}
