/*
 * Starts an export job for one or more processes and returns the job Id, which the caller uses to
 * follow progress.
 */
using System;
using System.Linq;
using System.Data;
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.Mapping;
using Newtonsoft.Json.Linq;

using Ragtime;
using Ragtime.Client;

using Ragtime.BusinessAnalisys;

namespace Ragtime.BusinessAnalisys
{
    partial class BusinessProcess
    {
        [Ui]
        private static string Export( System.Guid[] refs )
        {
            var job = new Ragtime.ImportExport.ExportJob();
            // A single ref titles the job with that record's Presentation. Any other count,
            // including zero, uses the plural caption.
            if( refs.Length == 1 )
            {
                var record = Get( refs[0] );
                job.SetTitle( record.Presentation );
                // The job is started before records are added. CompleteAdding then marks the end
                // of the input, and Get throws on an unknown ref.
                job.Run().Forget();
                job.Add( record );
            }
            else
            {
                job.SetTitle( Metadata.Ui.CaptionPlural );
                job.Run().Forget();
                foreach( var record in refs.Select( @ref => Get( @ref ) ) ) job.Add( record );
            }
            job.CompleteAdding();
            return job.Id;
        }
    }
}
