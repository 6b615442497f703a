/*
 * Exports a set of entities, plus everything they lead to, as one zip archive of serialized files.
 * Callers feed starting entities through Add and must finish with CompleteAdding. Body then works
 * through each seed breadth-first: Queue admits an entity once, and ExportEntity writes it as JSON
 * to a temporary folder and queues its slaves and referenced entities. _Keys and _Queue are shared
 * across all seeds, so an entity reached from two seeds is written once. The folder is zipped into
 * a Blob, whose Guid is the job result.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using Ragtime.Serialization;
using Ragtime.Jobs;
using System.IO.Compression;

namespace Ragtime.ImportExport
{
    public class ExportJob : Job<Guid>
    {
        String _Title;
        public override String Title => _Title;
        public void SetTitle(String value) => _Title = value;
        /// <summary>
        /// Ids in this set are skipped by Queue and are also passed to the serializer as its ignore
        /// list.
        /// </summary>
        public readonly HashSet<Guid> Ignore = new HashSet<Guid>();

        BlockingCollection<IExportable> _Seeds = new BlockingCollection<IExportable>();

        public ExportJob() : base() { }

        public void Add(IExportable entity)
        {
            if (entity != null)
                _Seeds.Add(entity);
        }

        /// <summary>
        /// Without this call, the consuming loop in Body keeps waiting for more seeds and the job
        /// never finishes.
        /// </summary>
        public void CompleteAdding() => _Seeds.CompleteAdding();

        public override Guid Body()
        {
            var workDir = Path.Combine(Path.GetTempPath(), nameof(Ragtime), Guid.NewGuid().ToString());
            Directory.CreateDirectory(workDir);

            try
            {
                // Each seed's queue is drained fully before the next seed is taken from the
                // blocking collection.
                foreach (var seed in _Seeds.GetConsumingEnumerable())
                {
                    Queue(seed);
                    while (_Queue.Count > 0)
                        ExportEntity(_Queue.Dequeue(), workDir);
                }
                var result = new Blob()
                {
                    FileName = Utils.GetFileName(_Title, ".zip")
                };
                using (var stream = File.OpenWrite(result.GetDataFileName()))
                {
                    using (var arch = new ZipArchive(stream, ZipArchiveMode.Create))
                    {
                        // Entries are stored flat, named after their files, which are entity keys.
                        foreach (var file in Directory.GetFiles(workDir))
                            arch.CreateEntryFromFile(file, Path.GetFileName(file));
                    }
                }
                return result.Set();
            }
            finally
            {
                // Runs on success and on failure, so the temporary folder is removed either way.
                Utils.DeleteDirectory(workDir, false, true);
            }
        }

        /// <summary>
        /// A key is recorded when the entity is queued, before export. An entity that later fails
        /// validation is therefore never queued again.
        /// </summary>
        HashSet<String> _Keys = new HashSet<String>();
        Queue<IExportable> _Queue = new Queue<IExportable>();
        private void Queue(IExportable entity)
        {
            if (entity == null)
                return;

            if (Ignore.Contains(entity.Metadata.Id))
                return; // Не выводим те элементы, которые просили не выводить

            var key = entity.GetKey();
            if (key == null)
                return;

            if (_Keys.Contains(key))
                return;

            _Keys.Add(key);

            _Queue.Enqueue(entity);
        }

        private void ExportEntity(IExportable entity, String workDir)
        {
            AddLog($"Экспорт: {entity.Title}", ErrorSeverity.Info);
            // Two different entities with the same key share one file name, so only the first of
            // them is ever queued.
            var fileName = entity.GetKey(); // ключ не только идентифицирует сущность, но и определяет именование файла
            try
            {
                entity.Validate();
            }
            catch (Exception ex)
            {
                AddLog(i =>
                {
                    i.Text = $"Ошибка валидации: {entity.Title}. Причина: {ex.Message}";
                    i.Severity = ErrorSeverity.Error;
                    i.Debug = ex.ToString();
                });
                // A rejected entity writes no file, and its slaves and references are not followed
                // from here.
                return;
            }
            var settings = new SerializerSettings(
                direct: false,
                presentations: false,
                depth: SerializationDepth.Full,
                @internal: true,
                @readonly: false,
                useClientOffset: true,
                prettyLook: true,
                typeNameHandling: Newtonsoft.Json.TypeNameHandling.Objects,
                traceWriter: null,
                nullValueHandling: Newtonsoft.Json.NullValueHandling.Ignore,
                ignore: Ignore);
            File.WriteAllText(Path.Combine(workDir, fileName), Serialization.Service.Serialize(entity, settings));
            foreach (var slave in entity.GetSlaves())
                Queue(slave);
            var refs = new RefExplorer(entity).Run();
            foreach (var r in refs)
            {
                // A lookup that finds nothing, or finds an object that is not IExportable, gives
                // null, and Queue ignores null.
                var referencedEntity = RefObject.Data.TryGet(r.TypeId, r.Ref) as IExportable;
                Queue(referencedEntity);
            }
        }
    }
}
