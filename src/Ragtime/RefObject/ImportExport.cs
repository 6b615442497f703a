/*
 * Helpers that validate entities before export and apply imported JSON to reference objects.
 * ImportPrepare sets Ref, Presentation and Killed from the data, then compares the Killed flag
 * with the stored row. It stores the entity only when the flag differs or no row exists.
 * ImportDelete removes the row named by the data's Ref.
 */
using System;
using System.Linq;
using System.Data;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


namespace Ragtime.RefObject
{
	public static class ImportExport
	{
		public static class CodeHelper
		{

			public static void ExportValidate(IRefObject entity)
			{
				// Killed entities are exported without validation.
				if(!entity.Killed) entity.Validate();
			}
			public static bool ImportPrepare(IRefObject entity, JObject data)
			{
				entity.Ref = AsGuid(data, "Ref");
				entity.Presentation = AsString(data, "Presentation");
				entity.Killed = AsBool(data, "Killed");

				// Reads only the Killed flag of the stored row with the same Ref; flag is null
				// when no such row exists.
				var flag = Data.Table<IRefObject>(entity.GetType()).Where(_ => _.Ref == entity.Ref)
					.Select(_ => new { _.Killed }).FirstOrDefault();
				// With no stored row, flag?.Killed is null and never equals a bool, so new
				// entities always go on to Store.
				if(flag?.Killed == entity.Killed)
					return false;

				entity.Ref = AsGuid(data, "Ref");
				entity.FamilyRef = AsGuid(data, "FamilyRef");
				entity.Killed = AsBool(data, "Killed");
				entity.Hidden = AsBool(data, "Hidden");
				entity.IsFolder = AsBool(data, "IsFolder");

				entity.Store();

				return true;

			}
			public static void ImportDelete(IRefObject entity, JObject data)
			{
				// Guid.Parse throws when Ref is missing or malformed, unlike AsGuid below.
				Guid id = Guid.Parse((string)data["Ref"]);
				Data.Delete(entity.GetType(), id);
			}
			/// <summary>
			/// Missing or unparsable values become Guid.Empty or false instead of throwing.
			/// </summary>
			static Guid AsGuid(JObject o, string name) => Guid.TryParse((string)o[name], out var r) ? r : Guid.Empty;
			static bool AsBool(JObject o, string name) => Boolean.TryParse((string)o[name], out var r) ? r : false;
			static string AsString(JObject o, string name) => (string)o[name];
		}
	}
}
