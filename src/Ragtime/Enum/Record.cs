using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using LinqToDB;
using global::LinqToDB.Mapping;
using Ragtime.Runtime;
using Ragtime.Data;
using Ragtime.Serialization;
using Ragtime.ViewModel;
using Ragtime.Metadata;
using Ragtime.Security;
using Ragtime.InfoReg;
using Newtonsoft.Json;

namespace Ragtime.Enum
{
    [System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
    [MetadataAttribute("H4sIAAAAAAAACmVR0U7CMBT9labPDjaECMmAMGBm0RgDhFdStws22VrSdQZ8Ul/4B7+CxBAxRPmF8iX+gh3bDNGHpuk5p/ece+/3bm+3F1GIHkDElLMmtkomRsB8HlA2a+JETo06brdsj035AGbIC5rYcRv1SvXcNCqNqmNULdcyHMvtGP1a98Kp1txO161hdEMiiOfEhyYekJmkEZT6LIkyQmPgcxFgNPTvISLjX3/csnvcb6lXtT68qLXaqS/1htS7+tTASm30vVUfSO3V5vCkz0ptD89alRN2Of1tDyUXZAaFV+Y/Sf0nhXFZq8BPBJVL1KMxuQtB9yZFAkfOpRAG+f8xCVN0tJzrB2XynyBlPF0zU1wmNKt/KrkVEAOTROo2C2EshZ6ynkGWtjSkjxq1TFPvYJCEEJe86Yjza56uYiQS5hOZpbuCJTpWj/N0Z0UETXosgMWfZIX4RFbOd9r6AThUttsGAgAA", true)]
    [MetadataLocationAttribute("Ragtime", "Ragtime.Enum.Record", "Ragtime.Enum.Record", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\Ragtime\\Src\\Enum\\Record.metadata")]
    [MetadataItemAttribute(typeof(Record), "bf982430-294b-41f1-b1fa-e5c7b45facf5", "")]
    [Table("Ragtime_Enum_Record", IsColumnAttributeRequired = true)]
    public class Record : IItem, IAny
    {
        #region Static members

        public static void Update(Guid typeId)
        {
            Update(Cataloque.GetItem<Metadata.Enum>(typeId, true));
        }

        public static void Update(Metadata.Enum metadata)
        {
            Delete(null, metadata.Id);

            var records = metadata.Members.Select(a =>
                new Record
                {
                    Value = a.Value,
                    TypeId = metadata.Id,
                    Presentation = a.Caption ?? a.Value.ToString()
                }
            ).ToList();

            Write(records);
            Ragtime.Presentation.Service.Forget(metadata.Id);
        }

        public static Ragtime.Metadata.InfoReg Metadata => Cataloque.GetItem<Ragtime.Metadata.InfoReg>(typeof(Record), true);
        public Ragtime.Metadata.InfoReg GetMetadata() { return Metadata; }

        #endregion Static members

        #region Values

        private int ΞValue;
        [Column("Value", DataType = DataType.Int32, IsPrimaryKey = true, PrimaryKeyOrder = 0, CanBeNull = false)]
        [ColumnDeclaration(Name = "Value", DataType = DataType.Int32)]
        public int Value
        {
            get { return ΞValue; }
            set { ΞValue = value; }
        }

        public static Field ValueMetadata => Metadata.Fields.Get("Value");

        private Guid ΞTypeId;
        [Column("TypeId", DataType = DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 1, CanBeNull = false)]
        [ColumnDeclaration(Name = "TypeId", DataType = DataType.Guid)]
        public Guid TypeId
        {
            get { return ΞTypeId; }
            set { ΞTypeId = value; }
        }

        public static Field TypeIdMetadata => Metadata.Fields.Get("TypeId");

        private string ΞPresentation;
        [Column("Presentation", DataType = DataType.NVarChar, CanBeNull = true)]
        [ColumnDeclaration(Name = "Presentation", DataType = DataType.NVarChar, Null = true, Length = 1000)]
        public string Presentation
        {
            get { return ΞPresentation; }
            set { ΞPresentation = value; }
        }

        public static Field PresentationMetadata => Metadata.Fields.Get("Presentation");

        #endregion Values

        #region Static variables

        public static Event<WriteEventHandler<Record>> BeforeWrite = new Event<WriteEventHandler<Record>>();
        public static Event<WriteEventHandler<Record>> AfterWrite = new Event<WriteEventHandler<Record>>();
        public static Event<DeleteEventHandler<Filter>> BeforeDelete = new Event<DeleteEventHandler<Filter>>();
        public static Event<DeleteEventHandler<Filter>> AfterDelete = new Event<DeleteEventHandler<Filter>>();

        #endregion Static variables

        #region Static functions

        public static ITable<Record> Table() { return Database.GetTable<Record>(); }
        public static ITable<T> Table<T>() where T : Record { return Database.GetTable<T>(); }

        public static ITable<Record> Table(bool withCalculatedFields) { return Database.GetTable<Record>(); }

        public static Record.RuleSet GetRuleSet(object _entity)
        {
            var ruleSet = new Record.RuleSet();
            return ruleSet;
        }

        [System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
        public class RuleSet : Ragtime.ViewModel.IRuleSet
        {
            public Ragtime.ViewModel.FieldState Value = new Ragtime.ViewModel.FieldState
            {
                ReadOnly = false,
                Hidden = false,
                Required = false,
                Recommended = false,
                Disabled = false
            };

            public Ragtime.ViewModel.FieldState TypeId = new Ragtime.ViewModel.FieldState
            {
                ReadOnly = false,
                Hidden = false,
                Required = false,
                Recommended = false,
                Disabled = false
            };

            public Ragtime.ViewModel.FieldState Presentation = new Ragtime.ViewModel.FieldState
            {
                ReadOnly = false,
                Hidden = false,
                Required = false,
                Recommended = false,
                Disabled = false
            };

            public void ForEach(Action<FieldState> action)
            {
                if (action == null) return;
                action(Value);
                action(TypeId);
                action(Presentation);
            }

            public void ReadOnly() => ForEach(a => a.ReadOnly = true);
            public void TurnRecommendedIntoRequired() => ForEach(a => { if (a.Recommended == true) a.Required = true; });
        }

        public static UnsecuredGuard Guard => new UnsecuredGuard();

        #endregion Static functions

        #region Functions

        public Record() { }

        public static IQueryable<Record> Records() => Table(true);

        public static IQueryable<Record> PermittedRecords() => Records();

        public static Record Get(int value, Guid typeId)
        {
            var record = TryGet(value, typeId);

            OperationError.ThrowIf(
                record == null,
                "BD5C7A262C66.Record",
                "Record: record not found"
            );

            return record;
        }

        public static Record TryGet(int value, Guid typeId)
            => Records().Where(_ => _.Value == value && _.TypeId == typeId).FirstOrDefault();

        public void Write() =>
            Write(new List<Record> { this }, rr => { foreach (var r in rr) Database.InsertOrReplace(r); });

        public static void Write(IEnumerable<Record> records) =>
            Write(records, rr => Database.Merge(rr, 500));

        private static void Write(IEnumerable<Record> records, Action<IEnumerable<Record>> doWrite)
        {
            Complete(records);
            Validate(records);

            using (var t = Database.Current.EnterTransaction())
            {
                BeforeWrite.Delegate?.Invoke(records);
                doWrite(records);
                AfterWrite.Delegate?.Invoke(records);
                t.Commit();
            }
        }

        public static void Complete(IEnumerable<Record> records)
        {
            if (records == null) return;
            ApplyRules(records);
        }

        public static void ApplyRules(IEnumerable<Record> records)
        {
            if (records == null) return;
            foreach (var _ in records) {
                if (_.Presentation != null && _.Presentation.Length > 1000) _.Presentation = _.Presentation.Substring(0, 1000);
            }
        }

        public static void Validate(IEnumerable<Record> records)
        {
            if (records == null) return;
            foreach (var _ in records) {
                ApplicationError.ThrowIf(_.Presentation != null && _.Presentation.Length > 1000, () => "Поле 'Presentation' слишком длинное. ");
            }
        }

        public void Delete()
        {
            var filter = new Filter { Value = Value, TypeId = TypeId };
            Delete(filter);
        }

        public static void Delete(int? value = null, Guid? typeId = null)
            => Delete(new Filter
            {
                Value = value,
                TypeId = typeId
            });

        public static void Delete(
            Filter filter
        )
        {
            using (var t = Database.Current.EnterTransaction())
            {
                BeforeDelete.Delegate?.Invoke(filter);
                var query = Records();
                if (filter.Value.HasValue) query = query.Where(_ => _.Value == filter.Value);
                if (filter.TypeId.HasValue) query = query.Where(_ => _.TypeId == filter.TypeId);
                if (filter.ValueSet != null) query = query.Where(_ => filter.ValueSet.Contains(_.Value));
                if (filter.TypeIdSet != null) query = query.Where(_ => filter.TypeIdSet.Contains(_.TypeId));

                query.Delete();
                AfterDelete.Delegate?.Invoke(filter);
                t.Commit();
            }
        }

        public class Filter
        {
            public int? Value;
            public int[] ValueSet;
            public Guid? TypeId;
            public Guid[] TypeIdSet;
        }

        #region DataService

        [Ragtime.DataService.Service("Ragtime.Enum.Record")]
        internal class ΞDataServiceΞ
        {
            [Ragtime.DataService.Method]
            public static void Query(Ragtime.DataService.Call call)
            {
                var records = Record.PermittedRecords().Where(call.TryGetParam<Ragtime.Data.DynamicFilter<Record>>("filter")).ToArray();

                call.SetResult(records, new SerializerSettings(direct: true, typeNameHandling: TypeNameHandling.None));
            }
        }

        #endregion DataService

        #endregion Functions

        #region External linkage elements

        [Ragtime.Runtime.Init]
        static void Initialize()
        {
        }

        #endregion External linkage elements
    }
}
