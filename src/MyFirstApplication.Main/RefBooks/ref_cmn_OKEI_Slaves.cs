/*
 * Keeps dependent records in step with this one. A save stores the slave list if it was loaded or
 * assigned. Delete, kill and revive are passed on to the slaves. A copy gets new copies of the
 * slaves. After a kill or revive the cached list is dropped, so the next read reloads it.
 */
using System;
using LinqToDB;
using LinqToDB.Mapping;
using Ragtime;
using Ragtime.Data;
using Newtonsoft.Json;
using Ragtime.Metadata;
using System.Collections.Generic;
using Ragtime.RefObject;
using Ragtime.Security;
using System.Linq.Expressions;
using Ragtime.TableViewer;
using Ragtime.ViewModel;

namespace RefBooks
{
	public partial class ref_cmn_OKEI
	{
		public static IEnumerable<IRefObject> GetSlaves(Guid masterTypeId, Guid masterRef)
		{
			return null;
		}

		public static Guid[] GetSlaveRefs(Guid masterTypeId, Guid masterRef)
		{
			return null;
		}

		public static TypedRef GetMaster(Guid @ref)
		{
			return new TypedRef();
		}

		[Ragtime.Runtime.Init]
		static void ΞSlavesInitΞ()
		{
			// Bit 1 is set only once Slaves has been read or assigned, so slaves that were never
			// loaded are left untouched.
			AfterStore.Add((e) =>
			{
				if (e.GetHasValue(1))
					Ragtime.RefObject.Slaves.CodeHelper.StoreSlaves(e.Slaves, e.Ref);
			});
			AfterDelete.Add((@ref, getOld) =>
			{
				Ragtime.RefObject.Slaves.CodeHelper.DeleteSlaves<ref_cmn_OKEI>(Metadata.Id, @ref);
			});
			AfterKill.Add((e) =>
			{
				Ragtime.RefObject.Slaves.CodeHelper.KillSlaves<ref_cmn_OKEI>(Metadata.Id, e.Ref);
				e.ΞSlaves = null;
				e.SetHasValue(1, false);
			});
			AfterRevive.Add((e) =>
			{
				Ragtime.RefObject.Slaves.CodeHelper.ReviveSlaves<ref_cmn_OKEI>(Metadata.Id, e.Ref);
				e.ΞSlaves = null;
				e.SetHasValue(1, false);
			});
			BeforeMakeNew.Add((e) =>
			{
				// Reading and then assigning loads the slaves of the source Ref before MakeNew
				// clears Ref, so the copy still holds them.
				e.Slaves = e.Slaves;
			});
			OnMakeNew.Add((e, sourceRef) =>
			{
				// Each slave becomes a new record, so the copy owns its own slaves rather than
				// sharing them with the source.
				foreach (var slave in e.Slaves)
				{
					slave.MakeNew();
				}
			});
		}
	}
}
