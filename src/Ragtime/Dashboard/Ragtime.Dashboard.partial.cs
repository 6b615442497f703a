/*
 * Holds the query parameters for dashboards; ApplyParameters calls Complete, then Validate, then
 * GetFilter, each working against the parameter metadata of the Dashboard catalogue entry.
 */
using Ragtime.Data;
using Ragtime.Metadata;
using System;
using Ragtime.TableViewer;


namespace Ragtime.Dashboard
{
	public partial class Dashboard
	{
		[MetadataAttribute(typeof(Dashboard), "Parameters", true)]
		public class Parameters : Data.Parameters
		{
			public static Metadata.Parameter.Collection Metadata
			{
				get
				{
					return Dashboard.Metadata.Parameters;
				}
			}

			public Boolean WithKilled { get; set; }

			public static Metadata.Parameter WithKilledMetadata
			{
				get
				{
					return Metadata.Get("WithKilled");
				}
			}

			public override void Complete()
			{
				// An unset WithKilled becomes false, so killed records stay excluded unless
				// explicitly requested.
				if (!HasValue("WithKilled"))
					WithKilled = false;

			}

			public override void Validate()
			{
				ValidateRequired(Metadata);
			}

			public TableFilter GetFilter<T>()
			{
				return GetFilter<T>(Metadata);
			}

		}
	}
}
