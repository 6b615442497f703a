/*
 * For every information system, this periodic job removes processed messages older than that
 * system's history lifetime and logs how many went. An exception outside the per-message loop ends
 * the whole pass and is written to the log instead of being rethrown.
 */
using System;
using System.Linq;
using Ragtime;
using Ragtime.Data;

namespace Ragtime.Exchange
{
	[Jobs.Periodical(60, 30)]
	class Maintenance : Jobs.Job<bool>
	{
		public Maintenance()
		{
			// Id is the full type name, so it is the same for every instance.
			Id = GetType().FullName;
		}


		public override string Title => "Обслуживание информационных систем";


		public override bool Body()
		{
			try
			{
				using (Database.Use())
				{
					var ises = IS.Records().ToArray();

					foreach (var @is in ises)
						Clean(@is);
				}
			}
			catch (Exception ex)
			{
				var entry = new Log();
				entry.Op = Service.CLEAR;
				entry.TimeToLive = Log.Lifetime.Days;
				entry.TypeRef = IS.Metadata.Id;
				entry.Description = "Ошибка: " + ex.Message;
				entry.LongDescription = "При очистке возникла ошибка\n";
				entry.LongDescription += ex.ToString();
				entry.TryWrite();
			}

			// Returns true even after a failure, since the error is only logged.
			return true;
		}



		void Clean(IS @is)
		{
			var records = Message.Records()
				.Where(_ => _.ISRef == @is.Ref)
				.Where(_ => _.Status == MessageStatus.Processed)
				.Where(_ => DateTimeOffset.UtcNow.AddDays(-@is.HistoryLifetime) > _.ProcessDate)
				.Select(_ => new { Ref = _.Ref, Revivable = _.Revivable })
				.ToArray();

			var removed = 0;
			// Per-message failures are swallowed so one bad record does not stop the rest; removed
			// counts only messages actually removed or killed.
			foreach (var r in records)
			{
				try
				{
					// Non-revivable messages are deleted outright, while revivable ones are loaded
					// and killed instead.
					if (!r.Revivable)
						Message.Delete(r.Ref);
					else
						Message.Get(r.Ref, false).Kill();

					removed++;
				}
				catch
				{
				}
			}

			// A pass that removes nothing writes no log entry.
			if (removed > 0)
			{
				var entry = new Log();
				entry.Op = Service.CLEAR;
				entry.TimeToLive = Log.Lifetime.Days;
				entry.TypeRef = IS.Metadata.Id;
				entry.ObjectRef = @is.Ref;
				entry.Description = $"Удалено {removed} старых сообщений";
				entry.LongDescription = entry.Description;
				entry.TryWrite();
			}
		}
	}
}
