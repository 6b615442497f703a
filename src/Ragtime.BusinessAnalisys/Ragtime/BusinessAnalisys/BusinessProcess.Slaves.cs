/*
 * Attaches slave records to a process and keeps them in step with its store, delete, kill, revive
 * and copy.
 */
using System;
using System.Collections.Generic;
using Ragtime.ImportExport;
using Ragtime.RefObject;

namespace Ragtime.BusinessAnalisys
{
    partial class BusinessProcess
    {
        public static IEnumerable<IRefObject> GetSlaves( Guid masterTypeId, Guid masterRef )
        {
            // This returns null, not an empty sequence.
            return null;
        }

        public static Guid[] GetSlaveRefs( Guid masterTypeId, Guid masterRef )
        {
            return null;
        }

        public static TypedRef GetMaster( Guid @ref )
        {
            return new TypedRef();
        }

        [Runtime.Init]
        private static void ΞSlavesInitΞ()
        {
            AfterStore.Add( e =>
            {
                // Slaves are stored only when flag 1 is set, meaning the list was loaded or
                // assigned. An untouched record never reads its slaves just to write them back.
                if( e.GetHasValue( 1 ) ) Ragtime.RefObject.Slaves.CodeHelper.StoreSlaves( e.Slaves, e.Ref );
            } );
            AfterDelete.Add( ( @ref, getOld ) =>
            {
                Ragtime.RefObject.Slaves.CodeHelper.DeleteSlaves<BusinessProcess>( Metadata.Id, @ref );
            } );
            AfterKill.Add( e =>
            {
                Ragtime.RefObject.Slaves.CodeHelper.KillSlaves<BusinessProcess>( Metadata.Id, e.Ref );
                // The cached list and flag 1 are reset, so the next access reloads slaves in their
                // new state.
                e.ΞSlaves = null;
                e.SetHasValue( 1, false );
            } );
            AfterRevive.Add( e =>
            {
                Ragtime.RefObject.Slaves.CodeHelper.ReviveSlaves<BusinessProcess>( Metadata.Id, e.Ref );
                e.ΞSlaves = null;
                e.SetHasValue( 1, false );
            } );
            BeforeMakeNew.Add( e =>
            {
                // Reading Slaves loads them by the current Ref. Assigning the list back sets flag
                // 1, so the slaves are kept before MakeNew clears Ref.
                e.Slaves = e.Slaves;
            } );
            OnMakeNew.Add( ( e, sourceRef ) =>
            {
                // Each loaded slave is turned into a new record along with the copy.
                foreach( var slave in e.Slaves )
                {
                    slave.MakeNew();
                }
            } );
        }
    }
}
