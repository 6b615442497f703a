/*
 * Declares the query parameters for the business process list. ApplyParameters calls Complete,
 * then Validate, then GetFilter, and drops killed rows unless WithKilled is set.
 */
using System;
using System.Linq.Expressions;
using LinqToDB;
using LinqToDB.Linq;

using Ragtime;
using Ragtime.Data;
using Ragtime.Data.Hierarchy;
using Ragtime.RefObject;
using Ragtime.TableViewer;
using Ragtime.Metadata;

using Ragtime.BusinessAnalisys;

namespace Ragtime.BusinessAnalisys
{
    partial class BusinessProcess
    {
        [Ragtime.Metadata.Metadata(typeof(BusinessProcess), "Parameters", true)]
        public partial class Parameters : Data.Parameters
        {
            public static Parameter.Collection Metadata => BusinessProcess.Metadata.Parameters;
            public Boolean WithKilled { get; set; }
            public static Parameter WithKilledMetadata => Metadata.Get("WithKilled");
            public override void Complete()
            {
                // When the caller never assigned WithKilled, it defaults to false, so killed
                // records stay hidden.
                if (!HasValue(nameof( WithKilled ))) WithKilled = false;
            }

            public override void Validate()
            {
                ValidateRequired(Metadata);
            }

            /// <summary>
            /// This builds a filter from the parameter metadata collection; ApplyParameters applies
            /// it before the Killed check.
            /// </summary>
            public TableFilter GetFilter<T>() => GetFilter<T>( Metadata );
        
        }
    }
}
