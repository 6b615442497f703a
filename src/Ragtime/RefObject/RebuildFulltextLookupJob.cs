/*
 * Background job that rebuilds fulltext lookup data for one reference-object type and its table
 * parts. Callers schedule it either by generic type or by id and caption. At run time it resolves
 * the type from metadata and rebuilds data only when fulltext lookup is enabled.
 */
using System;
using System.Runtime.Serialization;

namespace Ragtime.RefObject
{
	public class RebuildFulltextLookupJob : DbService.Job
	{
		[DataMember]
		public Guid TypeId;

		public string TypeCaption;

		/// <summary>
		/// One key per type id, whatever the caption.
		/// </summary>
		public override string Key => $"{GetType().FullName}/{TypeId}";

		public override string Title => "Пересчет полнотекстового индекса: " + TypeCaption;

		public static void Schedule<T>()
			where T : IRefObject
		{
			var type = Metadata.Cataloque.GetItem<Metadata.RefObject>(typeof (T));
			Schedule(type.Id, type.Ui.Caption);
		}

		public static void Schedule(Guid typeId, string typeCaption)
		{
			new RebuildFulltextLookupJob
			{
				TypeId = typeId,
				TypeCaption = typeCaption,
			}.Schedule();
		}

		public override void Run()
		{
			var type = Metadata.Cataloque.GetItem<Metadata.RefObject>(TypeId, false);
			// A type missing from metadata or without fulltext lookup makes the run do nothing.
			if (type?.UseFulltextLookup ?? false)
			{
				var lookups = Data.Table<IHasFulltextLookup>(type.Id);
				FulltextLookupBuilder.Rebuild(lookups, type);

				foreach (var part in type.TableParts)
					FulltextLookupBuilder.Rebuild(lookups, part);
			}
		}
	}
}
