using Ragtime.Data;
using Ragtime.Metadata;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ragtime.RefObject
{
    /// <summary>
    /// Builds audit records for document operations and writes pending records kept on an entity.
    /// </summary>
    public static class Log
    {
        /// <summary>
        /// When metadata is null it is taken from the entity. ObjectRef is set from FamilyRef, not
        /// Ref.
        /// </summary>
        public static void Complete(Ragtime.Log log, IRefObject entity, Ragtime.Metadata.RefObject metadata = null)
        {
            metadata = metadata ?? entity.GetMetadata();
            log.TypeRef = metadata.Id;
            log.TypePresentation = metadata.Ui.Caption;
            log.ObjectRef = entity.FamilyRef;
            log.ObjectPresentation = entity.Presentation;
        }

        /// <summary>
        /// Stored records and the Missing checks and GetLog filters match Op by exact string, so
        /// changing a text splits new records from stored ones.
        /// </summary>
        public const string OpCreate = "Документ: Создание";
        public const string OpView = "Объект: Просмотр";
        public const string OpEdit = "Документ: Изменение";
        public const string OpKill = "Документ: Пометка на удаление";
        public const string OpRevive = "Документ: Восстановление";
        public const string OpEdition = "Документ: Новая редакция";
        public const string OpDeleteEdition = "Документ: Редакция удалена";

        #region Creation

        /// <summary>
        /// Create log record for RefObject creation
        /// </summary>
        /// <param name="source">Empty Ref if not a copying</param>
        public static Ragtime.Log Created(IRefObject source)
        {
            var log = new Ragtime.Log
            {
                Op = OpCreate,
                Description = "Создан документ",
                LongDescription = "Создан новый документ",
            };
            // The base document is mentioned only when source is not null and has a non-empty Ref.
            if (source != null && source.Ref.IsNotNullOrEmpty())
            {
                log.Description += $". Основание: '{source.Presentation}'";
                log.LongDescription += $" путем копирования из документа '{source.Presentation}'";
            }
            return log;
        }

        /// <summary>
        /// Returns true if log records do not have creation log information
        /// </summary>
        public static bool CreatedRecordMissing(IEnumerable<Ragtime.Log> log) =>
            log?.All(a => a.Op != Ragtime.RefObject.Log.OpCreate) != false;


        #endregion

        /// <summary>
        /// Create 'viewed' logging record
        /// </summary>
        public static Ragtime.Log Viewed(IRefObject entity)
        {
            // Unlike the other builders, this one fills the type and object fields at once, and it
            // logs at Debug severity.
            var log = new Ragtime.Log
            {
                Op = OpView,
                Severity = ErrorSeverity.Debug,
                Description = "Объект просмотрен",
                LongDescription = "Объект просмотрен"
            };
            Complete(log, entity, null);
            return log;
        }

        #region Edition

        /// <summary>
        /// Create log record for RefObject editing
        /// </summary>
        public static Ragtime.Log Edited() =>
            new Ragtime.Log { Op = OpEdit, Description = "Документ изменен", LongDescription = "Документ изменен" };

        /// <summary>
        /// Returns true if log records do not have edition log information
        /// </summary>
        public static bool EditedRecordMissing(IEnumerable<Ragtime.Log> log) =>
            log?.All(a => a.Op != Ragtime.RefObject.Log.OpEdit) != false;

        /// <summary>
        /// Create log record for RefObject killing
        /// </summary>
        public static Ragtime.Log Killed() => new Ragtime.Log
        {
            Op = OpKill,
            Description = "Поставлена пометка на удаление",
            LongDescription = "Поставлена пометка на удаление",
        };

        /// <summary>
        /// Create log record for RefObject revivin (removing mark for deletetion)
        /// </summary>
        public static Ragtime.Log Revived() => new Ragtime.Log
        {
            Op = OpRevive,
            Description = "Снята пометка на удаление",
            LongDescription = "Снята пометка на удаление",
        };

        /// <summary>
        /// Create log record for new RefObject edition creation
        /// </summary>
        public static Ragtime.Log NewEdition(int n) => new Ragtime.Log
        {
            Op = OpEdition,
            Description = $"Создана редакция {n}",
            LongDescription = $"Создана новая редакция {n}",
        };

        /// <summary>
        /// Takes the number of the removed edition. For n = 3 the text says the document went back
        /// to edition 2.
        /// </summary>
        public static Ragtime.Log EditionDeleted(int n) => new Ragtime.Log
        {
            Op = OpDeleteEdition,
            Description = $"Редакция {n} удалена",
            LongDescription = $"Редакция {n} удалена, документ вернулся к редакции {n - 1}",
        };

        #endregion


        /// <summary>
        /// Pending records live in entity.Log until WriteLog completes, stores and clears them.
        /// </summary>
        public static class CodeHelper
        {
            /// <summary>
            /// Write all log records in the set into the storage and set all entities log to null
            /// </summary>
            public static void WriteLog(IRefObject entity)
            {
                if (entity.Log != null)
                {
                    // Metadata is looked up once for all of the entity's records.
                    var metadata = entity.GetMetadata();
                    foreach (var log in entity.Log)
                        Ragtime.RefObject.Log.Complete(log, entity, metadata);
                    Ragtime.Log.Write(entity.Log);
                    // Cleared so that a second call does not store the same records again.
                    entity.Log = null;
                }
            }
			
			
            /// <summary>
            /// Write all log records in the set into the storage and set all entities log to null
            /// </summary>
            /// <param name="entities"></param>
            public static void WriteLog(IEnumerable<IRefObject> entities, Ragtime.Metadata.RefObject metadata)
            {
                // The same metadata is applied to every entity. entities is enumerated three
                // times, so it must yield the same objects each time.
                foreach (var entity in entities)
                {
                    if (entity.Log != null)
                    {
                        foreach (var log in entity.Log)
                            Ragtime.RefObject.Log.Complete(log, entity, metadata);
                    }
                }

                // All entities' records are stored in one call.
                Ragtime.Log.Write(entities.Where(a => a.Log != null).SelectMany(a => a.Log));
                foreach (var entity in entities)
                    entity.Log = null;
            }

			
            public static Ragtime.Log AddLog(IRefObject entity, Ragtime.Log value)
            {
                // The list is created on first use. Null means nothing is pending.
                if (entity.Log == null)
                    entity.Log = new List<Ragtime.Log> { };
                entity.Log.Add(value);
                return value;
            }

            public static Ragtime.Log AddLog(IRefObject entity, Action<Ragtime.Log> init)
            {
                var log = new Ragtime.Log();
                // init runs before the record is attached to the entity.
                init(log);
                return AddLog(entity, log);
            }
			
            /// <summary>
            /// Get the list of log records for entity (optionally having specific operation code)
            /// </summary>
            /// <param name="entity">Reference object</param>
            /// <param name="op">Operation code (null to get all records)</param>
            public static Ragtime.Log[] GetLog(IRefObject entity, string op = null)
            {
                // Matches by FamilyRef and returns records ordered by Date, oldest first. A null op
                // returns every operation.
                var q = Ragtime.Log.Records().Where(a => a.ObjectRef == entity.FamilyRef);
                if (op != null)
                    q = q.Where(a => a.Op == op);
                q = q.OrderBy(a => a.Date);
                using (Database.UseMarsClone())
                    return q.ToArray();
            }
        }
    }
}
