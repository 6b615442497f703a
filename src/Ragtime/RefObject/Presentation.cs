/*
 * Turns Guid references into display strings: GetPresentations loads Presentation values for a
 * batch of refs of one type from the Record table, and GetValue converts raw values to Guid keys;
 * lookups are off while the database is in service mode.
 */
using Ragtime.Data;
using Ragtime.Presentation;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Ragtime;

namespace Ragtime.RefObject
{
	[Trace]
	public class Presentation : ProviderBase<Guid>
	{
		public readonly static IProvider Provider = new Presentation();

		public override bool Ready => !(Database.InServiceMode);

		public static string Get(IReferencable record)
        {
			// Killed records get an invisible U+200C prefix, marking them without changing the
			// visible text.
			if (record is IRefObject r)
				return (r.Killed ? "\x200C" : "") + r.Presentation;
			
			return record.Presentation;
        }

		protected override IEnumerable<(Guid, string)> GetPresentations(ISet<Guid> data, Guid typeId)
		{
			using (Database.UseMarsClone())
			{
				var records = Record.Table().Where(_ => _.TypeId == typeId && data.Contains(_.Ref)).Select(_ => new { _.Ref, _.Presentation }).ToArray();
				// Adds Guid.Empty mapped to an empty string, so empty references resolve without a
				// table row.
				return records.Select(a => (a.Ref, a.Presentation)).Append((Guid.Empty, ""));
			}
		}

		protected override Guid GetValue(object rawValue)
		{
			// Null and unrecognised types both fall back to Guid.Empty.
			if (rawValue == null)
				return Guid.Empty;
			else if (rawValue is Guid)
				return (Guid)rawValue;
			else if (rawValue is RefLike)
				return (rawValue as RefLike).Value;
			return Guid.Empty;
		}
	}
}
