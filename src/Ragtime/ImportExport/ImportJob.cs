/*
 * Imports records from a zip archive held in a blob. The archive is extracted into a fresh
 * temporary folder, each top-level file is read as a JSON draft and prepared, then the prepared
 * records are written, and any left over are deleted. Writing runs in repeated passes, so a record
 * that fails because it needs another record can succeed once that record is written. Keys move
 * from _InProcess to _Imported on success, and keys whose data cannot be loaded go to _Ignore and
 * are skipped from then on. The work folder and the source blob are removed even if a stage
 * throws.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

using Ragtime.Jobs;
using Newtonsoft.Json;
using Ragtime.Serialization;

namespace Ragtime.ImportExport
{
	public class ImportJob : Job<bool>
	{
		Guid _SourceId;
		string _WorkDir;

		/// <summary>
		/// Totals shown in the closing log message.
		/// </summary>
		int _Success = 0;
		int _Skipped = 0;
		int _Failed = 0;

		/// <summary>
		/// Keys of prepared records not yet written; whatever is still here after Import is handled
		/// by Cleanup.
		/// </summary>
		HashSet<string> _InProcess = new HashSet<string>();
		HashSet<string> _Ignore = new HashSet<string>();
		List<string> _Imported = new List<string>();

		public ImportJob(Guid sourceId)
		{
			_SourceId = sourceId;
		}

		public override string Title => "Импорт";

		/// <summary>
		/// The stages must run in this order, since each one reads the folder that Unpack fills. A
		/// failing record is only logged and counted, so the result is true whenever no stage
		/// throws.
		/// </summary>
		public override bool Body()
		{
			var blob = Blob.Get(_SourceId, true);
			try
			{
				_WorkDir = Path.Combine(Path.GetTempPath(), "Ragtime", Guid.NewGuid().ToString());
				Directory.CreateDirectory(_WorkDir);
				try
				{
					Unpack(blob);
					Prepare();
					Import();
					Cleanup();
				}
				finally
				{
					Utils.DeleteDirectory(_WorkDir, false, true);
				}
			}
			finally
			{
				Blob.Remove(_SourceId);
			}

			AddLog($"Готово. Импортировано: {_Success}, пропущено: {_Skipped}, ошибок: {_Failed}", ErrorSeverity.Info);

			return true;
		}

		void Unpack(Blob source)
		{
			AddLog("Распаковка", ErrorSeverity.Info);

			using (var stream = File.OpenRead(source.GetDataFileName()))
			using (var archive = new ZipArchive(stream, ZipArchiveMode.Read))
			{
				archive.ExtractToDirectory(_WorkDir);
			}
		}

		void Prepare()
		{
			AddLog("Подготовка", ErrorSeverity.Info);

			var files = Directory.GetFiles(_WorkDir);
			foreach (var file in files)
			{
				var key = Path.GetFileName(file);
				try
				{
					var (entity, source) = LoadDraft(key);
					if (entity.Prepare(source))
					{
						AddLog("Подготовлено: " + entity.Title, ErrorSeverity.Info);
						_InProcess.Add(entity.GetKey());
					}
					else
					{
						AddLog("Пропущено: " + entity.Title, ErrorSeverity.Info);
						_Skipped++;
					}
				}
				catch (Exception ex)
				{
					AddLog(ex);
					_Failed++;
				}
			}
		}

		void Import()
		{
			AddLog("Импорт", ErrorSeverity.Info);

			// A pass that writes nothing ends the loop. For example, if B needs A and B is tried
			// first, A is written in pass one, B in pass two, and pass three writes nothing.
			while (true)
			{
				int count = 0;
				// ToArray takes a snapshot because ImportEntity removes keys from _InProcess, and
				// changing a HashSet while enumerating it throws.
				foreach (var key in _InProcess.ToArray())
				{
					if (!_Ignore.Contains(key))
						if (ImportEntity(key, ErrorSeverity.Warning)) count++;
				}
				if (count == 0)
					break;
			}
			// Fields taken from references (such as presentations) saw the prepared stubs of records
			// written later, so the imported records are written once more with all of them in place.
			foreach (var key in _Imported)
				try { LoadEntity(key)?.Write(); } catch (Exception ex) { AddLog(ex); }
			// Keys still pending failed in the last pass, so they are tried once more to log the
			// reason at Error severity.
			foreach (var key in _InProcess.ToArray())
			{
				if (!_Ignore.Contains(key))
				{
					ImportEntity(key, ErrorSeverity.Error);
					_Failed++;
				}
			}
		}

		void Cleanup()
		{
			AddLog("Очистка", ErrorSeverity.Info);

			// Each record still pending gets Delete with its draft JSON.
			foreach (var key in _InProcess)
				try
				{
					var (entity, source) = LoadDraft(Path.Combine(_WorkDir , key));
					AddLog("Удаление: " + key , ErrorSeverity.Debug);
					entity.Delete(source);
				}
				catch (Exception ex)
				{
					AddLog(ex);
				}
		}

		(IImportable entity, JObject source) LoadDraft(string key)
		{
			var content = JObject.Parse(File.ReadAllText(GetFilePath(key)));

			var typeValue = (string)content["$type"];
			// Type.GetType returns null for a name it cannot resolve, and IsAssignableFrom(null)
			// is false, so an unknown type raises the same exception as a type that is not
			// importable.
			var type = Type.GetType(typeValue);
			if (!typeof(IImportable).IsAssignableFrom(type))
				throw new InvalidOperationException("Недопустимый тип: " + typeValue);

			// Activator.CreateInstance needs a parameterless constructor on the draft type.
			var entity = System.Activator.CreateInstance(type) as IImportable;

			return (entity, content);
		}

		IImportable LoadEntity(string key)
		{
			try
			{
				var settings = new SerializerSettings(false, true, SerializationDepth.Full, true, false, true, false, TypeNameHandling.Objects, null, NullValueHandling.Include, null);

				var content = File.ReadAllText(GetFilePath(key));
				var entity = Ragtime.Serialization.Service.Deserialize<IImportable>(content, settings);

				return entity;
			}
			catch (Exception ex)
			{
				AddLog(i =>
				{
					i.Text = "Не удалось загрузить данные: " + key + ". Причина: " + ex.Message;
					i.Severity = ErrorSeverity.Error;
					i.Debug = ex.ToString();
				});
				// Once the key is in _Ignore, no later pass tries to load it again.
				_Ignore.Add(key);
				_Failed++;

				return null;
			}
		}

		bool ImportEntity(string key, ErrorSeverity severity)
		{
			var entity = LoadEntity(key);
			if (entity == null)
				return false;

			try
			{
				entity.Write();
				AddLog("Успешно: " + entity.Title, ErrorSeverity.Info);
				_Success++;

				// Removing the key moves it to the rewrite list and keeps it out of the following
				// passes.
				_InProcess.Remove(key);
				_Imported.Add(key);

				return true;
			}
			catch (Exception ex)
			{
				AddLog(i =>
				{
					i.Text = "Не удалось импортировать: " + entity.Title + ". Причина: " + ex.Message;
					i.Severity = severity;
					i.Debug = ex.ToString();
				});

				return false;
			}
		}

		string GetFilePath(string key)
		{
			return Path.Combine(_WorkDir, key);
		}
	}
}
