/*
 * Finds, stores, deletes, kills and revives the slave entities of a master. For each slave type
 * the catalogue lists under a master type, it binds that type's static GetSlaves, GetSlaveRefs or
 * GetMaster method by name through reflection. AfterStoreSlave raises the master type's
 * AfterStoreSlave event and then climbs the chain of masters, so every ancestor's event sees the
 * stored slave. Hierarchy caches each master link with a fifteen-minute sliding expiry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Ragtime.Metadata;


namespace Ragtime.RefObject
{
	public static class Slaves
	{
		public static class CodeHelper
		{

			#region GetSlaves
			/// <summary>
			/// Shape of the static GetSlaves method that each slave type must expose.
			/// </summary>
			delegate IEnumerable<IRefObject> dGetSlaves(Guid masterTypeId, Guid masterRef);
			/// <summary>
			/// Lazy iterator: no lookup runs until the result is enumerated.
			/// </summary>
			public static IEnumerable<IRefObject> GetSlaves(Guid masterTypeId, Guid masterRef)
			{
				// An empty master type or ref yields nothing, so no slave type is queried.
				if(masterTypeId == Guid.Empty || masterRef == Guid.Empty)
					yield break;
				foreach(var s in Cataloque.GetSlaves(masterTypeId))
				{
					var f = StaticReflection.GetDelegate<dGetSlaves>(GetType(s.Id), "GetSlaves");
					var items = f(masterTypeId, masterRef);
					foreach(var item in items)
					{
						// Killed slaves are filtered out of the result.
						if(!item.Killed)
							yield return item;
					}
				}
			}
			#endregion
			#region StoreSlaves
			public static void StoreSlaves(IReadOnlyCollection<IRefObject> records, Guid masterRef)
			{
				// A null or empty list, or an empty master ref, makes this a no-op.
				if(records is null || records.Count == 0 || masterRef == Guid.Empty)
					return;

				// Only records implementing ISlave get the owner ref and are written; other
				// records are skipped.
				foreach(var record in records.OfType<ISlave>())
				{
					record.OwnerRef = masterRef;
					((record as IRefObject)).Write();
				}
			}
			#endregion
			#region DeleteSlaves
			/// <summary>
			/// Shape of the static GetSlaveRefs method that lists a slave type's refs under a
			/// master.
			/// </summary>
			delegate Guid[] dGetSlaveRefs(Guid masterTypeId, Guid masterRef);
			public static void DeleteSlaves<T>(Guid masterTypeId, Guid masterRef) 
				where T : IRefObject
			{
				if(masterTypeId == Guid.Empty || masterRef == Guid.Empty)
					return;

				foreach(var s in Cataloque.GetSlaves(masterTypeId))
				{
					var refsFunc = StaticReflection.GetDelegate<dGetSlaveRefs>(GetType(s.Id), "GetSlaveRefs");
					// A null result counts as no refs; each ref is deleted under the slave type's
					// id.
					var deleteRefs = refsFunc(masterTypeId, masterRef) ?? new Guid[0];
					foreach(var r in deleteRefs)
						Data.Delete(s.Id, r);
				}
			}
			#endregion
			#region KillSlaves/Revive
			public static void KillSlaves<T>(Guid masterTypeId, Guid masterRef) where T : IRefObject
			{
				if(masterTypeId == Guid.Empty || masterRef == Guid.Empty)
					return;

				foreach(var s in Cataloque.GetSlaves(masterTypeId))
				{
					var f = StaticReflection.GetDelegate<dGetSlaves>(GetType(s.Id), "GetSlaves");
					// Slaves are collected into an array before any is killed; a null result
					// counts as none.
					var slaves = f(masterTypeId, masterRef)?.ToArray() ?? new IRefObject[0];
					foreach(var slave in slaves)
					{
						// Only live slaves are killed.
						if(!slave.Killed)
							slave.Kill();
					}
				}
			}
			public static void ReviveSlaves<T>(Guid masterTypeId, Guid masterRef) where T : IRefObject
			{
				if(masterTypeId == Guid.Empty || masterRef == Guid.Empty)
					return;

				foreach(var s in Cataloque.GetSlaves(masterTypeId))
				{
					var f = StaticReflection.GetDelegate<dGetSlaves>(GetType(s.Id), "GetSlaves");
					var slaves = f(masterTypeId, masterRef) ?? new IRefObject[0];
					foreach(var slave in slaves)
					{
						// Only killed slaves are revived.
						if(slave.Killed)
							slave.Revive();
					}
				}
			}
			#endregion
			/// <summary>
			/// Public entry point; direct is true, so the slave's immediate master link gets
			/// cached.
			/// </summary>
			public static void AfterStoreSlave(Guid masterTypeId, Guid masterRef, IRefObject slaveEntity)
				=> AfterStoreSlave(masterTypeId, masterRef, slaveEntity, true);
			/// <summary>
			/// Recursive: direct is true only on the first call, where masterRef is the slave's
			/// immediate master.
			/// </summary>
			private static void AfterStoreSlave(Guid masterTypeId, Guid masterRef, IRefObject slaveEntity, bool direct)
			{
				var type = Cataloque.GetType(masterTypeId, false);
				// A master type unknown to the catalogue ends the walk without raising events.
				if(type == null)
					return;
				// Invokes the master type's static AfterStoreSlave event delegate, if set, with
				// the master ref and the slave.
				var evt = StaticReflection.GetStaticFieldValue<Event<StoreSlaveEventHandler<Guid>>>(type, "AfterStoreSlave");
				evt?.Delegate?.Invoke(masterRef, slaveEntity);
				// Only the first level records slave to master, since higher levels would cache a
				// grandparent as the master.
				if(direct)
					Slaves.Hierarchy.Update(slaveEntity.GetMetadata().Id, slaveEntity.Ref, new TypedRef(masterRef, masterTypeId));
				// Example: slave S under M1 under M2 raises M1's event, then M2's, and stops when
				// M2's master has an empty type or ref.
				var master = Slaves.Hierarchy.GetMaster(masterTypeId, masterRef);
				if(master != null && master.TypeId != Guid.Empty && master.Ref != Guid.Empty)
					AfterStoreSlave(master.TypeId, master.Ref, slaveEntity, false);
			}
			/// <summary>
			/// Shape of the static GetMaster method that returns a type's master link for a ref.
			/// </summary>
			delegate TypedRef dGetMaster(Guid @ref);
			public static TypedRef GetMaster(Guid typeId, Guid @ref)
			{
				var getMaster = StaticReflection.GetDelegate<dGetMaster>(GetType(typeId), "GetMaster");
				return getMaster(@ref);
			}
			static Type GetType(Guid typeId) => Cataloque.GetType(typeId, true);
		}
		/// <summary>
		/// Caches master links per type and ref in MemoryCache.
		/// </summary>
		private static class Hierarchy
		{
			public static void Update(Guid slaveTypeId, Guid slaveRef, TypedRef value)
			{
				MemoryCache.Set(Key(slaveTypeId, slaveRef), e =>
				{
					e.Value = value;
					e.SlidingExpiration = TimeSpan.FromMinutes(15);
				});
			}
			public static TypedRef GetMaster(Guid typeId, Guid @ref)
			{
				var master = MemoryCache.Get<TypedRef>(Key(typeId, @ref));
				// On a cache miss the link is resolved by reflection; a null result is cached as
				// an empty TypedRef, so later lookups skip the reflection call.
				if(master == null)
				{
					master = Slaves.CodeHelper.GetMaster(typeId, @ref) ?? new TypedRef();
					Update(typeId, @ref, master);
				}
				return master;
			}
			/// <summary>
			/// Keys join a fixed prefix, the type id and the ref with ':' and '/'.
			/// </summary>
			static string Key(Guid typeId, Guid @ref) => $"E1C9D9A9864D:{typeId}/{@ref}";
		}
	}
}
