/*
 * Makes Flow a slave of an Operation through OperationRef. It also hooks lifecycle events so that
 * Flow's own slaves are stored, deleted, killed, revived and copied with it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LinqToDB;
using Ragtime;
using Ragtime.Dev;
using Ragtime.RefObject;
using Ragtime.Runtime;
using Ragtime.BusinessAnalisys.Schema;

namespace Ragtime.BusinessAnalisys
{
	partial class Flow : ISlave
	{
		/// <summary>
		/// OwnerRef is just another name for OperationRef.
		/// </summary>
		Guid ISlave.OwnerRef { get { return OperationRef; } set { OperationRef = value; } }

		/// <summary>
		/// masterTypeId is not used, and Table() includes killed and hidden rows.
		/// </summary>
		public static IEnumerable<IRefObject> GetSlaves(Guid masterTypeId, Guid masterRef)
		{
			return Table().Where(_ => _.OperationRef == masterRef).AsEnumerable().Cast<IRefObject>();
		}

		public static Guid[] GetSlaveRefs(Guid masterTypeId, Guid masterRef)
		{
			return Table().Where(_ => _.OperationRef == masterRef).Select(_ => _.Ref).ToArray();
		}

		public static TypedRef GetMaster(Guid @ref)
		{
			// Returns default(TypedRef) when no row has this Ref.
			return Table().Where(_ => _.Ref == @ref).Select(_ => new TypedRef(_.OperationRef, Guid.Parse("c2ca2567-fd33-4b8d-996c-459e71f01fba"))).FirstOrDefault();
		}

		[Init]
		private static void ΞSlavesInitΞ()
		{
			AfterStore.Add(e =>
			{
				// Flag 1 is set only once Slaves was read or assigned, so untouched records skip
				// storing slaves.
				if (e.GetHasValue(1))
					global::Ragtime.RefObject.Slaves.CodeHelper.StoreSlaves(e.Slaves, e.Ref);
			});
			AfterDelete.Add((@ref, getOld) =>
			{
				global::Ragtime.RefObject.Slaves.CodeHelper.DeleteSlaves<Flow>(Metadata.Id, @ref);
			});
			AfterKill.Add(e =>
			{
				global::Ragtime.RefObject.Slaves.CodeHelper.KillSlaves<Flow>(Metadata.Id, e.Ref);
				// Clearing the cache and flag forces a reload on next access, since the slaves'
				// killed state just changed.
				e.ΞSlaves = null;
				e.SetHasValue(1, false);
			});
			AfterRevive.Add(e =>
			{
				global::Ragtime.RefObject.Slaves.CodeHelper.ReviveSlaves<Flow>(Metadata.Id, e.Ref);
				e.ΞSlaves = null;
				e.SetHasValue(1, false);
			});
			// This self-assignment forces the lazy load while Ref still holds the source value.
			// OnMakeNew can then renew each loaded slave, and AfterStore stores them under the new
			// Ref.
			BeforeMakeNew.Add(e => { e.Slaves = e.Slaves; });

			OnMakeNew.Add((e, sourceRef) =>
			{
				foreach (var slave in e.Slaves)
				{
					slave.MakeNew();

				}
			});

      AfterStore += e => global::Ragtime.RefObject.Slaves.CodeHelper.AfterStoreSlave(Operation.Metadata.Id, e.OperationRef, e);
    }
  }
}
