using Ragtime.DataService;
using Ragtime.Serialization;
using Ragtime.ViewModel;
using Ragtime.Calculation;
using Ragtime.ImportExport;
using Ragtime.TableViewer;
using LinqToDB;
using LinqToDB.Mapping;
using Ragtime;
using Ragtime.Data;
using Ragtime.Metadata;
using Ragtime.RefObject;
using Ragtime.Runtime;
using Ragtime.Security;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Ragtime.Exchange
{
    [System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
    [Table(Name="Ragtime_Exchange_Message", IsColumnAttributeRequired=true)]
    [MetadataLocation("Ragtime.Exchange", "Ragtime.Exchange.Message", "Ragtime.Exchange.Message", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime.Exchange\Src\Message.metadata")]
    [MetadataItem(typeof(Message), "3afb1935-93c2-4e74-b972-4fcd95470cc6", @"")]
    [MetadataAttribute("H4sIAAAAAAAACq1W3U4TQRR+lclc01L+xCZtCRTQJmgJLd6SYXcKa3Z3mtlZAl7xo6LRyI0m3mjkyttirBJ+yivMPImv4JnZXdvtAsGEkMDszJnzfeec75zhz/lVaWbbc9EW5YHD/DIeyxcwor7FbMffKONQtHIP8UyltEJb9fXn1BKoZpfxxOzi3FhxYipXnKiO5yYXpidzc8VpWC1W54tTk9OFavUBRk+JR4M2sWgZr5AN4Xg0v7BtbRJ/g0aHZfyEBgGBz0qpIRiHVbwf268l9muJIRqtlFYdVCVtYfjKY9mDnxP1VnblpTyVXZwcLrshJ27WRB1hVLP05RZBLZKj/hZ1WZvmGEbz1KWCNqhHfOFYQRlHGxFsQGeFINamR30RVAQPaWl0aLO06FDXjoOoNSBrGMGvJtNfGK06+T7zz/JSvZQ9tSsvZEe9Bu49oHcJ6yOk9oDnntoHxnAIPkKXBvlaa8Fri50yXuCcceNuhRK77ruwp/kYnoMUljkNgBjRkBg1d9qwFwgOtcUozni+4byA3alCwTisc5vyMp7MuJp3OJR/wE9ckoH9VHhfZEdeQXAd+UOe94tzYyQx8EQGuAH0w2AINdlMQR5DwjpqXx2ovWuT00cpZMMjgtyeIY9sD+F9hOCgYuqdDgxOHju2TeFgyQkEaMwXlPtagdeWRgOO34gIfyk0Wou4wfVXm5uht96GWyLx8Sh07CzqPLOA6VfIzJXsqkOdH9DZGZI/E/LqVQbgGXEd+75RRpA8A7nDgdrVKUNGHj31BuRxikAlHb3QN3QzqA9ZMbNAtJlP7YTLOmPuUEk0hXOA/mUUdwmrbsZPIlyiGzvypNdNGDj1ViugIltmLayMdmdDwQZFNWY+Fhn3iICSbjIutN+GXmjnd2tYZgG9/+WGzIDTzXZiUnwmTweZjd8DsxUahK64vUXG4yHS5/cN6vBbHchz9T5qzn4Wm4wtMf3INHnoWybgDKTgO1UW9tVnhJgC+K4HpS45gmp3AUnr5zBSHCgM8nIFS6PGoTFzl5C3nC2y7tK04K4X/ydD4xTpvRGkEWGKm5hB5KB2OO6lXyoEH5pvV+0b8ihiH0/LHvRLx/jRydOtE4VzYRrMWOhbYDJ4y8xYCKPm23Q7eYegKCYseM/MmzQSTc+RgdE9fAW0nL6Sappha9BX2jolY7Ae/ff/Q+Uvf5MLoXQIAAA=", true)]
    public class Message: IRefObject, Ragtime.RefObject.IReferencable, IAny, IHasFulltextLookup, IExportable, IImportable
    {
        private Guid ΞRef;
        private Guid ΞFamilyRef;
        private String ΞPresentation;
        private Boolean ΞHidden;
        private List<Log> ΞLog;
        private List<IRefObject> ΞSlaves;
        private Guid ΞVer;
        private Boolean ΞKilled;
        private Int32 ΞAttachmentsCount;
        private Guid ΞLabelThumbprint;
        private String ΞLookupText;
        private Guid ΞISRef;
        private IS ΞIS;
        private MessageDirection ΞDirection;
        private MessageStatus ΞStatus;
        private String ΞData;
        private String ΞData2;
        private Guid ΞDataThumbprint;
        private Guid ΞValidDataThumbprint;
        private Boolean ΞPostponed;
        private DateTimeOffset ΞMessageDate;
        private DateTimeOffset ΞProcessDate;
        private String ΞResult;
        private Int32 ΞRetryCount;
        private Boolean ΞRevivable;
        private Ragtime.RefObject.Traits ΞTraits;
        private BitVector32 ΞHasValue= default;

        public Boolean Unique;

        public XmlSchemaSet Schemas;

        public List<string> ProcessLog;

        public void AddSchema(XmlSchema schema)
        {
            if (Schemas == null) Schemas = new XmlSchemaSet();
            Schemas.Add(schema);
        }

        public void AddSchema(Byte[] data)
        {
            if (data == null) return;
            using (var ms = new MemoryStream(data)) {
                AddSchema(XmlSchema.Read(ms, (s,a) => {}));
            }
        }

        public Boolean IsEmpty => NullOrEmpty.IsNullOrEmpty(Data);

        public Boolean ShouldWrite()
        {
            if (Unique) {
                return Records()
                    .Where(_ => _.ISRef == ISRef)
                    .Where(_ => _.Direction == Direction)
                    .Where(_ => _.DataThumbprint == DataThumbprint)
                    .Where(_ => _.Status == MessageStatus.Pending)
                    .Any()
                    ? false
                    : true;
            }
            else return true;
        }

        public void SetData<T>(T dto)
        {
            var xs = new XmlSerializer(typeof(T));
            using (var ms = new MemoryStream())
            using (XmlWriter xw = XmlWriter.Create(ms, new XmlWriterSettings {Indent = true}))
            {
                xs.Serialize(xw, dto);
                xw.Flush();
                Data = Encoding.UTF8.GetString(ms.ToArray());
            }    
        }

        public T GetData<T>()
        {
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(Data)))
            return (T)new XmlSerializer(typeof(T)).Deserialize(ms);
        }

        public String[] ValidateData()
        {
            var errors = new List<string>();
            ValidDataThumbprint = Guid.Empty;
            if (NullOrEmpty.IsNullOrEmpty(Data)) return errors.ToArray();

            var @is = Ragtime.Exchange.IS.Get(ISRef);
            if (@is == null) return errors.ToArray();
            
            if (Schemas == null) @is.CompleteMessage(this);
            if (Schemas == null) Schemas = new XmlSchemaSet();
            
            var settings = new XmlReaderSettings() {
                Schemas = Schemas,
                ValidationType = ValidationType.Schema
            };

            settings.ValidationEventHandler += (s, args) => {
                if (args.Severity == XmlSeverityType.Error) {
                    XmlSchemaException ex = args.Exception;
                    errors.Add($"[{ex.LineNumber},{ex.LinePosition}]: {ex.Message}");
                }
            };

            try {
                using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(Data)))
                using (var reader = XmlReader.Create(ms, settings))
                {
                    while (reader.Read()) {
                        if (errors.Count > 10) {
                            errors.Add("Проверка остановлена: слишком много ошибок");
                            break;
                        }
                    }
                }
            }
            catch (Exception exc) {
                errors.Add("Неожиданная ошибка: " + exc.Message);
            }

            if (errors.Count == 0) {
                if (NullOrEmpty.IsNullOrEmpty(DataThumbprint)) DataThumbprint = Utils.MurmurGuid(Utils.AsUtf8(Data));
                ValidDataThumbprint = DataThumbprint;
            }
            
            return errors.ToArray();
        }

        [Ragtime.Client.Ui]
        public static String FormatData(String value)
        {
            try {
                var sb = new StringBuilder();
                using (var writer = XmlWriter.Create(sb,
                    new XmlWriterSettings() {Indent = true, IndentChars = "  ", NewLineHandling = NewLineHandling.Replace}))
                {
                    var doc = new XmlDocument();
                    doc.LoadXml(value);
                    doc.WriteTo(writer);
                }
                return sb.ToString();
            }
            catch {
                return value;
            }
        }

        [Ragtime.Client.Ui]
        public static String GetData(Guid @ref)
        {
            return Message.Get(@ref).Data;
        }

        [Ragtime.Client.Ui]
        public static String GetLastProcessLog(Guid @ref)
        {
            return Ragtime.Log.Records().Where(_ => _.ObjectRef == @ref && _.Op == Service.PROCESS_MESSAGE).OrderByDescending(_ => _.Date).Select(_ => _.Data).FirstOrDefault();
        }

        private static void Message_AfterDelete(Guid @ref, Func<Message> getOld)
        {
            Ragtime.Log.Delete(@ref);
        }

        public static Ragtime.Metadata.RefObject Metadata => Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.RefObject>(typeof(Message), true);

        public Ragtime.Metadata.RefObject GetMetadata() => Metadata;

        /// <summary>
        /// Ссылка
        /// </summary>
        [Column(Name="Ref", IsPrimaryKey=true, PrimaryKeyOrder=0, CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
        [Ragtime.Data.ColumnDeclaration(Name="Ref", DataType=LinqToDB.DataType.Guid)]
        public Guid Ref
        {
            get
            {
                return ΞRef;
            }

            set
            {
                ΞRef = value;
                DoAfterChangeRef(value);
            }
        }

        private void DoAfterChangeRef(Guid value)
        {
            LinkTableParts(false);
        }

        public static Ragtime.Metadata.Field RefMetadata => Metadata.Fields.Get("Ref");

        /// <summary>
        /// Идентификатор семейства версий
        /// </summary>
        [Column(Name="FamilyRef", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
        [Ragtime.Data.ColumnDeclaration(Name="FamilyRef", DataType=LinqToDB.DataType.Guid)]
        public Guid FamilyRef
        {
            get
            {
                return ΞFamilyRef;
            }

            set
            {
                ΞFamilyRef = value;
            }
        }

        public static Ragtime.Metadata.Field FamilyRefMetadata => Metadata.Fields.Get("FamilyRef");

        /// <summary>
        /// Заголовок
        /// </summary>
        [Column(Name="Presentation", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
        [Ragtime.Data.ColumnDeclaration(Name="Presentation", DataType=LinqToDB.DataType.NVarChar, Length=500, Null=true)]
        public String Presentation
        {
            get
            {
                return ΞPresentation;
            }

            set
            {
                ΞPresentation = value;
            }
        }

        public static Ragtime.Metadata.Field PresentationMetadata => Metadata.Fields.Get("Presentation");

        /// <summary>
        /// Признак скрытой записи
        /// </summary>
        [Column(Name="Hidden", CanBeNull=false, DataType=LinqToDB.DataType.Boolean)]
        [Ragtime.Data.ColumnDeclaration(Name="Hidden", DataType=LinqToDB.DataType.Boolean)]
        public Boolean Hidden
        {
            get
            {
                return ΞHidden;
            }

            set
            {
                ΞHidden = value;
            }
        }

        public static Ragtime.Metadata.Field HiddenMetadata => Metadata.Fields.Get("Hidden");

        /// <summary>
        /// Журнал
        /// </summary>
        public List<Log> Log
        {
            get
            {
                if (GetHasValue(0))
                    return ΞLog;
                SetHasValue(0);
                return ΞLog;
            }

            set
            {
                ΞLog = value;
                SetHasValue(0);
            }
        }

        public static Ragtime.Metadata.Field LogMetadata => Metadata.Fields.Get("Log");

        /// <summary>
        /// Подчиненные
        /// </summary>
        public List<IRefObject> Slaves
        {
            get
            {
                if (GetHasValue(1))
                    return ΞSlaves;
                DoLoadSlaves(ref ΞSlaves);
                SetHasValue(1);
                return ΞSlaves;
            }

            set
            {
                ΞSlaves = value;
                SetHasValue(1);
            }
        }

        private void DoLoadSlaves(ref List<IRefObject> value)
        {
            value = Ragtime.RefObject.Slaves.CodeHelper.GetSlaves(Metadata.Id, Ref).ToList();
        }

        public static Ragtime.Metadata.Field SlavesMetadata => Metadata.Fields.Get("Slaves");

        /// <summary>
        /// Отпечаток бинарного представления
        /// </summary>
        [Column(Name="Ver", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
        [Ragtime.Data.ColumnDeclaration(Name="Ver", DataType=LinqToDB.DataType.Guid)]
        public Guid Ver
        {
            get
            {
                return ΞVer;
            }

            set
            {
                ΞVer = value;
            }
        }

        public static Ragtime.Metadata.Field VerMetadata => Metadata.Fields.Get("Ver");

        /// <summary>
        /// Удалено
        /// </summary>
        [Column(Name="Killed", CanBeNull=false, DataType=LinqToDB.DataType.Boolean)]
        [Ragtime.Data.ColumnDeclaration(Name="Killed", DataType=LinqToDB.DataType.Boolean)]
        public Boolean Killed
        {
            get
            {
                return ΞKilled;
            }

            set
            {
                ΞKilled = value;
            }
        }

        public static Ragtime.Metadata.Field KilledMetadata => Metadata.Fields.Get("Killed");

        /// <summary>
        /// Число вложений
        /// </summary>
        public Int32 AttachmentsCount
        {
            get
            {
                if (GetHasValue(2))
                    return ΞAttachmentsCount;
                DoLoadAttachmentsCount(ref ΞAttachmentsCount);
                SetHasValue(2);
                return ΞAttachmentsCount;
            }

            set
            {
                ΞAttachmentsCount = value;
                SetHasValue(2);
            }
        }

        private void DoLoadAttachmentsCount(ref Int32 value)
        {
            value = Attachment.GetCount(Ref);
        }

        public static Ragtime.Metadata.Field AttachmentsCountMetadata => Metadata.Fields.Get("AttachmentsCount");

        /// <summary>
        /// Отпечаток ярлыка безопасности
        /// </summary>
        [Column(Name="LabelThumbprint", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
        [Ragtime.Data.ColumnDeclaration(Name="LabelThumbprint", DataType=LinqToDB.DataType.Guid)]
        public Guid LabelThumbprint
        {
            get
            {
                return ΞLabelThumbprint;
            }

            set
            {
                ΞLabelThumbprint = value;
            }
        }

        public static Ragtime.Metadata.Field LabelThumbprintMetadata => Metadata.Fields.Get("LabelThumbprint");

        /// <summary>
        /// LookupText
        /// </summary>
        [Column(Name="LookupText", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
        [Ragtime.Data.ColumnDeclaration(Name="LookupText", DataType=LinqToDB.DataType.NVarChar, Length=1000, Null=true)]
        public String LookupText
        {
            get
            {
                return ΞLookupText;
            }

            set
            {
                ΞLookupText = value;
            }
        }

        public static Ragtime.Metadata.Field LookupTextMetadata => Metadata.Fields.Get("LookupText");

        /// <summary>
        /// Информационная система
        /// </summary>
        [Column(Name="ISRef", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
        [Ragtime.Data.ColumnDeclaration(Name="ISRef", DataType=LinqToDB.DataType.Guid)]
        public Guid ISRef
        {
            get
            {
                return ΞISRef;
            }

            set
            {
                ΞISRef = value;
            }
        }

        public static Ragtime.Metadata.Field ISRefMetadata => Metadata.Fields.Get("ISRef");

        [Association(ThisKey="ISRef", OtherKey="Ref", CanBeNull=true)]
        public IS IS
        {
            get
            {
                return CodeHelper.GetCached<IS>(ISRef, ref ΞIS);
            }

            set
            {
                CodeHelper.SetCached(ref ΞIS, value, a => ISRef = a);
            }
        }

        public String ISPresentation =>
         Ragtime.Presentation.Service.Get(Guid.Parse("40bf6696-0be4-47fd-b0f5-97699f993a00"), ISRef);

        /// <summary>
        /// Направление обмена
        /// </summary>
        [Column(Name="Direction", CanBeNull=false, DataType=LinqToDB.DataType.Int16)]
        [Ragtime.Data.ColumnDeclaration(Name="Direction", DataType=LinqToDB.DataType.Int16)]
        public MessageDirection Direction
        {
            get
            {
                return ΞDirection;
            }

            set
            {
                ΞDirection = value;
            }
        }

        public static Ragtime.Metadata.Field DirectionMetadata => Metadata.Fields.Get("Direction");

        public String DirectionPresentation =>
         Ragtime.Presentation.Service.Get(Guid.Parse("139444c9-7383-4bc9-bf16-f94b1d8dfd84"), Direction);

        /// <summary>
        /// Статус сообщения
        /// </summary>
        [Column(Name="Status", CanBeNull=false, DataType=LinqToDB.DataType.Int16)]
        [Ragtime.Data.ColumnDeclaration(Name="Status", DataType=LinqToDB.DataType.Int16)]
        public MessageStatus Status
        {
            get
            {
                return ΞStatus;
            }

            set
            {
                ΞStatus = value;
            }
        }

        public static Ragtime.Metadata.Field StatusMetadata => Metadata.Fields.Get("Status");

        public String StatusPresentation =>
         Ragtime.Presentation.Service.Get(Guid.Parse("9faef24c-1dd3-4f99-9cce-2c56d5e6b61d"), Status);

        /// <summary>
        /// XML-данные
        /// </summary>
        [Column(Name="Data", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
        [Ragtime.Data.ColumnDeclaration(Name="Data", DataType=LinqToDB.DataType.NVarChar, Length=Int32.MaxValue, Null=true)]
        public String Data
        {
            get
            {
                return ΞData;
            }

            set
            {
                ΞData = value;
            }
        }

        public static Ragtime.Metadata.Field DataMetadata => Metadata.Fields.Get("Data");

        /// <summary>
        /// XML-данные, которые будут записаны при вызове Complete()
        /// </summary>
        public String Data2
        {
            get
            {
                if (GetHasValue(3))
                    return ΞData2;
                SetHasValue(3);
                return ΞData2;
            }

            set
            {
                ΞData2 = value;
                SetHasValue(3);
            }
        }

        public static Ragtime.Metadata.Field Data2Metadata => Metadata.Fields.Get("Data2");

        /// <summary>
        /// Отпечаток XML-данных
        /// </summary>
        [Column(Name="DataThumbprint", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
        [Ragtime.Data.ColumnDeclaration(Name="DataThumbprint", DataType=LinqToDB.DataType.Guid)]
        public Guid DataThumbprint
        {
            get
            {
                return ΞDataThumbprint;
            }

            set
            {
                ΞDataThumbprint = value;
            }
        }

        public static Ragtime.Metadata.Field DataThumbprintMetadata => Metadata.Fields.Get("DataThumbprint");

        /// <summary>
        /// Отпечаток данных, которые прошли валидацию
        /// </summary>
        [Column(Name="ValidDataThumbprint", CanBeNull=false, DataType=LinqToDB.DataType.Guid)]
        [Ragtime.Data.ColumnDeclaration(Name="ValidDataThumbprint", DataType=LinqToDB.DataType.Guid)]
        public Guid ValidDataThumbprint
        {
            get
            {
                return ΞValidDataThumbprint;
            }

            set
            {
                ΞValidDataThumbprint = value;
            }
        }

        public static Ragtime.Metadata.Field ValidDataThumbprintMetadata => Metadata.Fields.Get("ValidDataThumbprint");

        /// <summary>
        /// Отложенное
        /// </summary>
        [Column(Name="Postponed", CanBeNull=false, DataType=LinqToDB.DataType.Boolean)]
        [Ragtime.Data.ColumnDeclaration(Name="Postponed", DataType=LinqToDB.DataType.Boolean)]
        public Boolean Postponed
        {
            get
            {
                return ΞPostponed;
            }

            set
            {
                ΞPostponed = value;
            }
        }

        public static Ragtime.Metadata.Field PostponedMetadata => Metadata.Fields.Get("Postponed");

        /// <summary>
        /// Дата отправки/получения сообщения
        /// </summary>
        [Column(Name="MessageDate", CanBeNull=false, DataType=LinqToDB.DataType.DateTimeOffset)]
        [Ragtime.Data.ColumnDeclaration(Name="MessageDate", DataType=LinqToDB.DataType.DateTimeOffset)]
        public DateTimeOffset MessageDate
        {
            get
            {
                return ΞMessageDate;
            }

            set
            {
                ΞMessageDate = value;
            }
        }

        public static Ragtime.Metadata.Field MessageDateMetadata => Metadata.Fields.Get("MessageDate");

        /// <summary>
        /// Дата обработки сообщения
        /// </summary>
        [Column(Name="ProcessDate", CanBeNull=false, DataType=LinqToDB.DataType.DateTimeOffset)]
        [Ragtime.Data.ColumnDeclaration(Name="ProcessDate", DataType=LinqToDB.DataType.DateTimeOffset)]
        public DateTimeOffset ProcessDate
        {
            get
            {
                return ΞProcessDate;
            }

            set
            {
                ΞProcessDate = value;
            }
        }

        public static Ragtime.Metadata.Field ProcessDateMetadata => Metadata.Fields.Get("ProcessDate");

        /// <summary>
        /// Результат обработки
        /// </summary>
        [Column(Name="Result", CanBeNull=true, DataType=LinqToDB.DataType.NVarChar)]
        [Ragtime.Data.ColumnDeclaration(Name="Result", DataType=LinqToDB.DataType.NVarChar, Length=200, Null=true)]
        public String Result
        {
            get
            {
                return ΞResult;
            }

            set
            {
                ΞResult = value;
            }
        }

        public static Ragtime.Metadata.Field ResultMetadata => Metadata.Fields.Get("Result");

        /// <summary>
        /// Число неудачных попыток
        /// </summary>
        [Column(Name="RetryCount", CanBeNull=false, DataType=LinqToDB.DataType.Int32)]
        [Ragtime.Data.ColumnDeclaration(Name="RetryCount", DataType=LinqToDB.DataType.Int32)]
        public Int32 RetryCount
        {
            get
            {
                return ΞRetryCount;
            }

            set
            {
                ΞRetryCount = value;
            }
        }

        public static Ragtime.Metadata.Field RetryCountMetadata => Metadata.Fields.Get("RetryCount");

        /// <summary>
        /// Если true, то старое сообщение будет не удалено, а только помечено на удаление
        /// </summary>
        [Column(Name="Revivable", CanBeNull=false, DataType=LinqToDB.DataType.Boolean)]
        [Ragtime.Data.ColumnDeclaration(Name="Revivable", DataType=LinqToDB.DataType.Boolean)]
        public Boolean Revivable
        {
            get
            {
                return ΞRevivable;
            }

            set
            {
                ΞRevivable = value;
            }
        }

        public static Ragtime.Metadata.Field RevivableMetadata => Metadata.Fields.Get("Revivable");

        private Boolean GetHasValue(Int32 flag)
        {
            return ΞHasValue[1 << flag];
        }

        private void SetHasValue(Int32 flag, Boolean value = true)
        {
            ΞHasValue[1 << flag] = value;
        }

        public static ITable<Ragtime.Exchange.Message> Table() => Database.GetTable<Ragtime.Exchange.Message>();

        public static ITable<T> Table<T>()
        where T: Ragtime.Exchange.Message
         => Database.GetTable<T>();

        public static ITable<Ragtime.Exchange.Message> Table(Boolean withCalculatedFields) => Database.GetTable<Ragtime.Exchange.Message>();

        public static IQueryable<Ragtime.Exchange.Message> ApplyParameters(IQueryable<Ragtime.Exchange.Message> data, Ragtime.Exchange.Message.Parameters parameters)
        {
            parameters.Complete();
            parameters.Validate();
            data = data.Where(parameters.GetFilter<Message>());
            if (!parameters.WithKilled) data = data.Where(_ => !_.Killed);
            return data;
        }

        public static Ragtime.Exchange.Message.RuleSet GetRuleSet(object _entity)
        {
            var entity = _entity as Message;
            var result = new Ragtime.Exchange.Message.RuleSet();
            if (entity != null)
            {
                foreach (var trait in entity.ΞTraits.GetActive(entity))
                    result.Traits[trait.TypeId] = trait.GetRuleSet();
            }
            result.TurnRecommendedIntoRequired();
            entity?.DoGetRuleSet(result);
            if (entity?.Killed == true) result.ReadOnly();
            return result;
        }

        private void DoGetRuleSet(Ragtime.Exchange.Message.RuleSet ruleSet)
        {
            if (Status == MessageStatus.Processed)
            ruleSet.ForEach(_ => _.ReadOnly = true);
        }

        public void MakeNew()
        {
            BeforeMakeNew.Delegate?.Invoke(this);
            var sourceRef = Ref;
            Ref = Guid.Empty;
            FamilyRef = Guid.Empty;
            Killed = false;
            OnMakeNew.Delegate?.Invoke(this, sourceRef);
            DoMakeNew(sourceRef);
        }

        private void DoMakeNew(Guid sourceRef)
        {
            Status = MessageStatus.Pending;
            MessageDate = DateTimeOffset.Now;
            ProcessDate = DateTimeOffset.MinValue;
        }

        public static IQueryable<Ragtime.Exchange.Message> Records(Boolean withKilled, Boolean withHidden)
        {
            IQueryable<Ragtime.Exchange.Message> result = Table(true);
            if (!withKilled) result = result.Where(_ => !_.Killed);
            if (!withHidden) result = result.Where(_ => !_.Hidden);
            return result;
        }

        public static IQueryable<Ragtime.Exchange.Message> Records() => Records(false, false);

        public static IQueryable<Ragtime.Exchange.Message> Records(Boolean withKilled) => Records(withKilled, false);

        public void GeneratePresentation()
        {
            Presentation = null;
            if (String.IsNullOrEmpty(Presentation)) Presentation = Ref.ToString();
        }

        public static String PresentationOf(Guid @ref, String defaultValue = "(неизвестно)") =>
         Ragtime.Presentation.Service.Get(Guid.Parse("3afb1935-93c2-4e74-b972-4fcd95470cc6"), @ref) ?? defaultValue;

        [Ragtime.Runtime.Init()]
        private static void ΞPresentationInitΞ()
        {
            var typeId = Guid.Parse("3afb1935-93c2-4e74-b972-4fcd95470cc6");
            OnMakeNew.Add((e, sourceRef) => e.Presentation = null, "Presentation", new string[] {"Numerator"});
            OnComplete.Add(e => e.GeneratePresentation(), "Presentation", new string[] {"Numerator"});
            Ragtime.Presentation.Service.RegisterProvider(typeId, Ragtime.RefObject.Presentation.Provider);
            AfterStore.Add(e => Ragtime.RefObject.Record.Update(e), "Presentation", new string[] {"Numerator"});
            AfterDelete.Add((@ref, getOld) => Ragtime.RefObject.Record.Update(typeId, @ref), "Presentation", new string[] {"Numerator"});
        }

        public static Message Get(Guid @ref, Boolean withTableParts = false)
        {
            var result = TryGet(@ref, withTableParts);
            OperationError.ThrowIf(result == null, "C549B6378222.Message", $"Message не найден.Ref={@ref}");
            return result;
        }

        public static Message TryGet(Guid @ref, Boolean withTableParts = false)
        {
            var result = Records(true, true).Where(_ => _.Ref == @ref).FirstOrDefault();
            if (result != null && withTableParts) result.LoadTableParts();
            return result;
        }

        public void Write()
        {
            using (var transaction = Database.Current.EnterTransaction(System.Data.IsolationLevel.Unspecified))
            {
                Complete();
                Calculate(null);
                Validate();
                Store();
                transaction.Commit();
            }
        }

        public static void Write(IEnumerable<Message> records)
        {
            using (var transaction = Database.Current.EnterTransaction(System.Data.IsolationLevel.Unspecified))
            {
                foreach (var record in records)
                {
                    record.Complete();
                    record.Calculate(null);
                    record.Validate();
                }
                Store(records);
                transaction.Commit();
            }
        }

        public void Complete()
        {
            Ver = Guid.NewGuid();
            OnComplete.Delegate?.Invoke(this);
            DoComplete();
            ApplyRules();
            if (NullOrEmpty.IsNullOrEmpty(FamilyRef)) FamilyRef = Ref;
        }

        private void DoComplete()
        {
            if (Data2 != null) Data = Data2;
            Ragtime.Exchange.IS.Get(ISRef)?.CompleteMessage(this);
            if (IsEmpty) Presentation = "Пустое сообщение";
            DataThumbprint = Utils.MurmurGuid(Utils.AsUtf8(Data));
        }

        public IEnumerable<string> Calculate(IEnumerable<string> sources = null)
        {
            var result = new HashSet<string>();
            Action<IEnumerable<string>> addResult = value => {
                foreach (var item in value) result.Add(item);
            };
            OnCalculate.Delegate?.Invoke(this, sources, addResult);
            return result;
        }

        public void Validate()
        {
            Message old = null;
            Func<Message> getOld = () => {
                if (old == null && Ref != Guid.Empty) {
                    using (Database.UseMarsClone()) {
                        old = TryGet(Ref);
                    }
                }
                return old;
            };

            EntityDiff diff = null;
            Func<EntityDiff> getDiff = () => {
                if (diff is null) diff = new Diff().Get(getOld(), this);
                return diff;
            };

            var rules = GetRuleSet(this);
            var location = "Документ" + (Presentation == null ? "" : ".\n(" + Presentation + ")");

            void CheckRequired(FieldState state, Boolean isEmpty, String caption)
            {
                ApplicationError.ThrowIf(state.Required == true && isEmpty, () => "Поле '" + caption + "': значение не указано. Расположение: " + location);
            }

            CheckRequired(rules.Ref, NullOrEmpty.IsNullOrEmpty(Ref), "Ссылка");
            CheckRequired(rules.FamilyRef, NullOrEmpty.IsNullOrEmpty(FamilyRef), "FamilyRef");
            CheckRequired(rules.Presentation, (Presentation?.Trim() ?? "") == "", "Заголовок");
            CheckRequired(rules.Hidden, NullOrEmpty.IsNullOrEmpty(Hidden), "Признак скрытой записи");
            CheckRequired(rules.Ver, NullOrEmpty.IsNullOrEmpty(Ver), "Ver");
            CheckRequired(rules.Killed, NullOrEmpty.IsNullOrEmpty(Killed), "Удалено");
            CheckRequired(rules.LabelThumbprint, NullOrEmpty.IsNullOrEmpty(LabelThumbprint), "Отпечаток ярлыка безопасности");
            CheckRequired(rules.LookupText, (LookupText?.Trim() ?? "") == "", "LookupText");
            CheckRequired(rules.IS, NullOrEmpty.IsNullOrEmpty(ISRef), "Информационная система");
            CheckRequired(rules.Data, (Data?.Trim() ?? "") == "", "Данные");
            CheckRequired(rules.DataThumbprint, NullOrEmpty.IsNullOrEmpty(DataThumbprint), "Отпечаток данных");
            CheckRequired(rules.ValidDataThumbprint, NullOrEmpty.IsNullOrEmpty(ValidDataThumbprint), "Отпечаток данных, которые прошли валидацию");
            CheckRequired(rules.Postponed, NullOrEmpty.IsNullOrEmpty(Postponed), "Отложенное");
            CheckRequired(rules.MessageDate, NullOrEmpty.IsNullOrEmpty(MessageDate), "Дата");
            CheckRequired(rules.ProcessDate, NullOrEmpty.IsNullOrEmpty(ProcessDate), "Дата обработки");
            CheckRequired(rules.Result, (Result?.Trim() ?? "") == "", "Результат");
            CheckRequired(rules.RetryCount, NullOrEmpty.IsNullOrEmpty(RetryCount), "Число неудачных попыток");
            CheckRequired(rules.Revivable, NullOrEmpty.IsNullOrEmpty(Revivable), "Если true, то старое сообщение будет не удалено, а только помечено на удаление");

            OnValidate.Delegate?.Invoke(this, getOld, getDiff);
            DoValidate(getOld, getDiff);
        }

        private void DoValidate(Func<Message> getOld, Func<EntityDiff> getDiff)
        {
            if (NullOrEmpty.IsNullOrEmpty(ValidDataThumbprint) || DataThumbprint != ValidDataThumbprint) {
                var errors = ValidateData();
                if (errors.Length != 0) throw new ApplicationError("Неверный формат данных: " + errors[0]);
            }
        }

        public void ApplyRules()
        {
            if (NullOrEmpty.IsNullOrEmpty(Ref)) Ref = DbId.New();
            if (Presentation != null && Presentation.Length > 500) Presentation = Presentation.Substring(0, 500);
            if (LookupText != null && LookupText.Length > 1000) LookupText = LookupText.Substring(0, 1000);
            if (NullOrEmpty.IsNullOrEmpty(MessageDate)) MessageDate = DateUtils.ClientNow;
            if (Result != null && Result.Length > 200) Result = Result.Substring(0, 200);
            LabelThumbprint = Guard.CreateLabel(this);
            OnApplyRules.Delegate?.Invoke(this);
        }

        public void Store()
        {
            using (var transaction = Database.Current.EnterTransaction(System.Data.IsolationLevel.Unspecified))
            {
                ΞPreStore();
                BeforeStore.Delegate?.Invoke(this);
                Database.InsertOrReplace<Message>(this);
                WriteLog();
                AfterStore.Delegate?.Invoke(this);
                transaction.Commit();
            }
            Ragtime.RefObject.Signal.Notify(Metadata.Id, FamilyRef, Ver);
        }

        public static void Store(IEnumerable<Message> records)
        {
            using (var transaction = Database.Current.EnterTransaction(System.Data.IsolationLevel.Unspecified))
            {
                foreach (var record in records)
                {
                    record.ΞPreStore();
                    BeforeStore.Delegate?.Invoke(record);
                }
                Database.Merge<Message>(records, 0);
                WriteLog(records);
                foreach (var record in records)
                {
                    AfterStore.Delegate?.Invoke(record);
                }
                transaction.Commit();
            }
            foreach (var record in records) Ragtime.RefObject.Signal.Notify(Metadata.Id, record.FamilyRef, record.Ver);
        }

        private void ΞPreStore()
        {
            if (Presentation != null && Presentation.Length > 500) Presentation = Presentation.Substring(0, 500);
            if (LookupText != null && LookupText.Length > 1000) LookupText = LookupText.Substring(0, 1000);
            if (Result != null && Result.Length > 200) Result = Result.Substring(0, 200);
        }

        public static void Delete(Guid @ref)
        {
            Message old;
            using (Database.UseMarsClone())
            {
                old = TryGet(@ref);
            }
            Delete(@ref, () => old);
        }

        private static void Delete(Guid @ref, Func<Message> getOld)
        {
            using (var transaction = Database.Current.EnterTransaction(System.Data.IsolationLevel.Unspecified))
            {
                BeforeDelete.Delegate?.Invoke(@ref, getOld);
                _Delete(@ref);
                AfterDelete.Delegate?.Invoke(@ref, getOld);
                transaction.Commit();
            }
        }

        private static void _Delete(Guid @ref)
        {
            Table().Where(_ => _.Ref == @ref).Delete();
        }

        void global::Ragtime.RefObject.IRefObject._Delete() => _Delete(Ref);

        public void Delete() => Message.Delete(Ref, () => this);

        public void Kill()
        {
            using (var transaction = Database.Current.EnterTransaction(System.Data.IsolationLevel.Unspecified))
            {
                BeforeKill.Delegate?.Invoke(this);
                Killed = true;
                Store();
                AfterKill.Delegate?.Invoke(this);
                transaction.Commit();
            }
        }

        public void Revive()
        {
            OperationError.ThrowIf(!Killed, "407823092DCC", "Запись не помечена как удаленная");
            using (var transaction = Database.Current.EnterTransaction(System.Data.IsolationLevel.Unspecified))
            {
                BeforeRevive.Delegate?.Invoke(this);
                Killed = false;
                Write();
                AfterRevive.Delegate?.Invoke(this);
                transaction.Commit();
            }
        }

        public void Present()
        {
        }

        public void WriteLog() => Ragtime.RefObject.Log.CodeHelper.WriteLog(this);

        public static void WriteLog(IEnumerable<Message> records) => Ragtime.RefObject.Log.CodeHelper.WriteLog(records, Metadata);

        public void AddLog(Log logRecord) => Ragtime.RefObject.Log.CodeHelper.AddLog(this, logRecord);

        public Log AddLog(Action<Log> init) => Ragtime.RefObject.Log.CodeHelper.AddLog(this, init);

        public Log[] GetLog(String op = null) => Ragtime.RefObject.Log.CodeHelper.GetLog(this, op);

        Guid global::Ragtime.RefObject.IReferencable.TypeId => GetMetadata().Id;

        public IEnumerable<object> GetTablePart(String name)
        {
            throw new OperationError("18E98E730B62", "Табличная часть не найдена: " + name);
        }

        public void RemoveEmptyLinesFromTableParts()
        {
        }

        public void LoadTableParts()
        {
        }

        public void LinkTableParts(Boolean finalize)
        {
        }

        [MetadataAttribute(typeof(Ragtime.Exchange.Message), "Parameters", true)]
        public class Parameters: Ragtime.Data.Parameters
        {
            public static Ragtime.Metadata.Parameter.Collection Metadata => Ragtime.Exchange.Message.Metadata.Parameters;
            public Boolean WithKilled { get; set; }
            public static Ragtime.Metadata.Parameter WithKilledMetadata => Metadata.Get("WithKilled");
            public override void Complete()
            {
                if (!HasValue("WithKilled")) WithKilled = false;
            }

            public override void Validate()
            {
                ValidateRequired(Metadata);
            }

            public Ragtime.TableViewer.TableFilter GetFilter<T>()
            {
                return GetFilter<T>(Metadata);
            }
        }

        [System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
        public class RuleSet : IRuleSet
        {
            public FieldState Ref = new FieldState {ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false};
            public FieldState FamilyRef = new FieldState {ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false};
            public FieldState Presentation = new FieldState {ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false};
            public FieldState Hidden = new FieldState {ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false};
            public FieldState Log = new FieldState {ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false};
            [Newtonsoft.Json.JsonIgnore]
            public FieldState Slaves = new FieldState {ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false};
            public FieldState Ver = new FieldState {ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false};
            public FieldState Killed = new FieldState {ReadOnly = true, Hidden = true, Required = false, Recommended = false, Disabled = false};
            public FieldState AttachmentsCount = new FieldState {ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false};
            [Newtonsoft.Json.JsonIgnore]
            public FieldState LabelThumbprint = new FieldState {ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false};
            [Newtonsoft.Json.JsonIgnore]
            public FieldState LookupText = new FieldState {ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false};
            public FieldState IS = new FieldState {ReadOnly = true, Hidden = false, Required = true, Recommended = true, Disabled = false};
            public FieldState Direction = new FieldState {ReadOnly = false, Hidden = false, Required = true, Recommended = true, Disabled = false};
            public FieldState Status = new FieldState {ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false};
            [Newtonsoft.Json.JsonIgnore]
            public FieldState Data = new FieldState {ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false};
            public FieldState Data2 = new FieldState {ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false};
            [Newtonsoft.Json.JsonIgnore]
            public FieldState DataThumbprint = new FieldState {ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false};
            [Newtonsoft.Json.JsonIgnore]
            public FieldState ValidDataThumbprint = new FieldState {ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false};
            public FieldState Postponed = new FieldState {ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false};
            public FieldState MessageDate = new FieldState {ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false};
            public FieldState ProcessDate = new FieldState {ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false};
            public FieldState Result = new FieldState {ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false};
            public FieldState RetryCount = new FieldState {ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false};
            [Newtonsoft.Json.JsonIgnore]
            public FieldState Revivable = new FieldState {ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false};
            
            public readonly Dictionary<Guid, IRuleSet> Traits = new Dictionary<Guid, IRuleSet>();

            public void ForEach(Action<FieldState> action)
            {
                if (action == null) return;
                action(Ref);
                action(FamilyRef);
                action(Presentation);
                action(Hidden);
                action(Log);
                action(Ver);
                action(Killed);
                action(AttachmentsCount);
                action(IS);
                action(Direction);
                action(Status);
                action(Data2);
                action(Postponed);
                action(MessageDate);
                action(ProcessDate);
                action(Result);
                action(RetryCount);
                foreach (var item in Traits.Values) item.ForEach(action);
            }

            public void ReadOnly() => ForEach(_ => _.ReadOnly = true);

            public void TurnRecommendedIntoRequired() => ForEach(a => { if (a.Recommended == true) a.Required = true; });
        }

        [DataService.ServiceAttribute("Ragtime.Exchange.Message")]
        internal class ΞDataServiceΞ
        {
            [DataService.MethodAttribute]
            public static void Query3afb193593c24e74b9724fcd95470cc6(DataService.Call call)
            {
                var result = Ragtime.Data.DynamicFilterHelper.Where(Ragtime.Exchange.Message.PermittedRecords(), call.TryGetParam<Ragtime.Data.DynamicFilter<Ragtime.Exchange.Message>>("filter")).ToArray();
                call.SetResult(result, new SerializerSettings(false, true, SerializationDepth.Object, false, false, true, false, Newtonsoft.Json.TypeNameHandling.None, null, Newtonsoft.Json.NullValueHandling.Include, null));
            }
        }

        #region Глобальные обработчики событий

        public static Event<EntityEventHandler<Message>> BeforeMakeNew = new Event<EntityEventHandler<Message>>();

        public static Event<NewEventHandler<Guid, Message>> OnMakeNew = new Event<NewEventHandler<Guid, Message>>();

        public static Event<EntityEventHandler<Message>> OnComplete = new Event<EntityEventHandler<Message>>();

        public static Event<CalculationEventHandler<Message>> OnCalculate = new Event<CalculationEventHandler<Message>>();

        public static Event<ValidateEventHandler<Message>> OnValidate = new Event<ValidateEventHandler<Message>>();

        public static Event<EntityEventHandler<Message>> OnApplyRules = new Event<EntityEventHandler<Message>>();

        public static Event<EntityEventHandler<Message>> BeforeStore = new Event<EntityEventHandler<Message>>();

        public static Event<EntityEventHandler<Message>> AfterStore = new Event<EntityEventHandler<Message>>();

        public static Event<DeleteEventHandler<Guid, Message>> BeforeDelete = new Event<DeleteEventHandler<Guid, Message>>();

        public static Event<DeleteEventHandler<Guid, Message>> AfterDelete = new Event<DeleteEventHandler<Guid, Message>>();

        public static Event<EntityEventHandler<Message>> BeforeKill = new Event<EntityEventHandler<Message>>();

        public static Event<EntityEventHandler<Message>> AfterKill = new Event<EntityEventHandler<Message>>();

        public static Event<EntityEventHandler<Message>> BeforeRevive = new Event<EntityEventHandler<Message>>();

        public static Event<EntityEventHandler<Message>> AfterRevive = new Event<EntityEventHandler<Message>>();

        public static Event<StoreSlaveEventHandler<Guid>> AfterStoreSlave = new Event<StoreSlaveEventHandler<Guid>>();

        #endregion
        [Ragtime.Runtime.Init()]
        private static void ΞApiInitΞ()
        {
            Ragtime.Ref<Ragtime.Exchange.Message>.Initialize();
            Ragtime.Array<Ragtime.Ref<Ragtime.Exchange.Message>>.Initialize();
            OnDeserialized += e => e.LinkTableParts(true);
            DoInitializeDatabase();
        }

        private static void DoInitializeDatabase()
        {
            AfterDelete += Message_AfterDelete;
        }

        public static EntityEventHandler<Ragtime.Exchange.Message> OnDeserialized;
        
        [System.Runtime.Serialization.OnDeserialized]
        private void ΞOnDeserializedΞ(System.Runtime.Serialization.StreamingContext context)
        {
            OnDeserialized?.Invoke(this);
        }

        public static Ragtime.Security.UnsecuredGuard Guard => new Ragtime.Security.UnsecuredGuard();

        Ragtime.Security.IGuard IRefObject.Guard => Guard;

        public static IQueryable<Ragtime.Exchange.Message> PermittedRecords(Boolean withKilled) => Guard.Permitted<Message>(Records(withKilled), _ => _.LabelThumbprint);

        public static IQueryable<Ragtime.Exchange.Message> PermittedRecords() => PermittedRecords(false);

        bool global::Ragtime.RefObject.IRefObject.IsFolder
        {
            get { return false; }
            set { }
        }

        public void GenerateLookupText()
        {
            var builder = new Ragtime.RefObject.FullTextBuilder();
            builder.Add(Presentation, false);
            LookupText = builder.Build();
        }

        [Init()]
        public static void ΞFullTextLookupInitΞ()
        {
            OnMakeNew.Add((e, sourceRef) => e.LookupText = null, "FullText", new string[] {"Presentation"});

            OnComplete.Add(e => {
                e.GenerateLookupText();
            }, "FullText", new string[] {"Presentation"});
        }

        public T GetTrait<T>(bool create = false) where T : ITrait => ΞTraits.Get<T>(this, create);

        public IEnumerable<ITrait> GetTraits() => ΞTraits.GetActive(this);

        public void SetTrait<T>(T value) where T : ITrait => ΞTraits.Set(this, value);

        public void RemoveTrait<T>() => ΞTraits.Remove<T>();

        ref Ragtime.RefObject.Traits IRefObject.Traits
        {
            get 
            {
                return ref ΞTraits;
            }
        }

        public static void OnQueryTrait<T>(Func<Message, T> handler) where T : ITrait => Traits.SetQueryTraitHandle(typeof(Message), typeof(T), a => handler(a as Message));

        [Init()]
        public static void ΞTraitsInitΞ()
        {
            var type = typeof(Message);
            if (!Ragtime.RefObject.Trait.Exists(type)) return;
            BeforeMakeNew += e => e.ΞTraits.GetAll(e, true);
            OnMakeNew += (owner, sourceRef) => Ragtime.RefObject.Trait.CodeHelper.MakeNew(owner, sourceRef);
            OnComplete += owner => Ragtime.RefObject.Trait.CodeHelper.Complete(owner);
            OnCalculate += (owner, sources, result) => Ragtime.RefObject.Trait.CodeHelper.Calculate(owner, sources, result);
            OnValidate += (owner, getOld, getDiff) => Ragtime.RefObject.Trait.CodeHelper.Validate(owner);
            OnApplyRules += owner => Ragtime.RefObject.Trait.CodeHelper.ApplyRules(owner);
            BeforeStore += owner => Ragtime.RefObject.Trait.CodeHelper.BeforeStore(owner);
            AfterStore += owner => Ragtime.RefObject.Trait.CodeHelper.Store(owner);
            BeforeDelete += (ownerRef, getOld) => Ragtime.RefObject.Trait.CodeHelper.BeforeDelete(type, ownerRef, getOld);
            AfterDelete += (ownerRef, getOld) => Ragtime.RefObject.Trait.CodeHelper.Delete(type, ownerRef, getOld);
            BeforeKill += owner => Ragtime.RefObject.Trait.CodeHelper.BeforeKill(owner);
            AfterKill += owner => Ragtime.RefObject.Trait.CodeHelper.AfterKill(owner);
            BeforeRevive += owner => Ragtime.RefObject.Trait.CodeHelper.BeforeRevive(owner);
            AfterRevive += owner => Ragtime.RefObject.Trait.CodeHelper.AfterRevive(owner);
        }

        public static IEnumerable<IRefObject> GetSlaves(Guid masterTypeId, Guid masterRef)
        {
            return null;
        }

        public static Guid[] GetSlaveRefs(Guid masterTypeId, Guid masterRef)
        {
            return null;
        }

        public static TypedRef GetMaster(Guid @ref)
        {
            return new TypedRef();
        }

        [Runtime.Init()]
        private static void ΞSlavesInitΞ()
        {
            AfterStore += e => {
                if (e.GetHasValue(1)) Ragtime.RefObject.Slaves.CodeHelper.StoreSlaves(e.Slaves, e.Ref);
            };

            AfterDelete += (@ref, getOld) => {
                Ragtime.RefObject.Slaves.CodeHelper.DeleteSlaves<Message>(Message.Metadata.Id, @ref);
            };
            AfterKill += e => {
                Ragtime.RefObject.Slaves.CodeHelper.KillSlaves<Message>(Message.Metadata.Id, e.Ref);
                e.ΞSlaves = null;
                e.SetHasValue(1, false);
            };
            AfterRevive += e => {
                Ragtime.RefObject.Slaves.CodeHelper.ReviveSlaves<Message>(Message.Metadata.Id, e.Ref);
                e.ΞSlaves = null;
                e.SetHasValue(1, false);
            };
            BeforeMakeNew += e => {
                e.Slaves = e.Slaves;
            };
            OnMakeNew += (e, sourceRef) => {
                // иначе при MakeNew неоригинального элемента ничего не произойдет, 
                // так как элемент еще не был отвязан от старых slave, а старые slave
                // еще не были созданы так как e.Slaves == null.
                // Также если их число не изменится, то PK уже созданных slave останется прежним, что крайне не верно
                foreach (var slave in e.Slaves) {
                    slave.MakeNew();
                }
            };
        }

        Ragtime.Metadata.IMetadataObject global::Ragtime.ImportExport.IExportable.Metadata => Metadata;

        string global::Ragtime.ImportExport.IExportable.GetKey() => $"{Metadata.FullName}[{Ref}]";

        string global::Ragtime.ImportExport.IExportable.Title => $"{Metadata.Ui.Caption} - {Presentation}";

        void global::Ragtime.ImportExport.IExportable.Validate() => Ragtime.RefObject.ImportExport.CodeHelper.ExportValidate(this);

        string global::Ragtime.ImportExport.IImportable.GetKey() => $"{Metadata.FullName}[{Ref}]";

        string global::Ragtime.ImportExport.IImportable.Title => $"{Metadata.Ui.Caption} - {Presentation}";
        bool global::Ragtime.ImportExport.IImportable.Prepare(Newtonsoft.Json.Linq.JObject data) => Ragtime.RefObject.ImportExport.CodeHelper.ImportPrepare(this, data);

        void global::Ragtime.ImportExport.IImportable.Write() => Write();

        void global::Ragtime.ImportExport.IImportable.Delete(Newtonsoft.Json.Linq.JObject data) => Ragtime.RefObject.ImportExport.CodeHelper.ImportDelete(this, data);

        IEnumerable<IExportable> global::Ragtime.ImportExport.IExportable.GetSlaves() => Slaves.Cast<IExportable>();

        public class Diff
        {
            public EntityDiff Get(Message a, Message b)
            {
                CompareMessage(a, b);
                return _Result.Build();
            }

            private bool CompareMessage(Message a, Message b)
            {
                bool changed = false;
                changed |= _Result.Set(Message.Metadata.Fields.GetGetter("Ref"), a.Ref != b.Ref);
                changed |= _Result.Set(Message.Metadata.Fields.GetGetter("FamilyRef"), a.FamilyRef != b.FamilyRef);
                changed |= _Result.Set(Message.Metadata.Fields.GetGetter("Presentation"), a.Presentation != b.Presentation);
                changed |= _Result.Set(Message.Metadata.Fields.GetGetter("Hidden"), a.Hidden != b.Hidden);
                changed |= _Result.Set(Message.Metadata.Fields.GetGetter("Ver"), a.Ver != b.Ver);
                changed |= _Result.Set(Message.Metadata.Fields.GetGetter("Killed"), a.Killed != b.Killed);
                changed |= _Result.Set(Message.Metadata.Fields.GetGetter("LabelThumbprint"), a.LabelThumbprint != b.LabelThumbprint);
                changed |= _Result.Set(Message.Metadata.Fields.GetGetter("LookupText"), a.LookupText != b.LookupText);
                changed |= _Result.Set(Message.Metadata.Fields.GetGetter("ISRef"), a.ISRef != b.ISRef);
                changed |= _Result.Set(Message.Metadata.Fields.GetGetter("Direction"), a.Direction != b.Direction);
                changed |= _Result.Set(Message.Metadata.Fields.GetGetter("Status"), a.Status != b.Status);
                changed |= _Result.Set(Message.Metadata.Fields.GetGetter("Data"), a.Data != b.Data);
                changed |= _Result.Set(Message.Metadata.Fields.GetGetter("DataThumbprint"), a.DataThumbprint != b.DataThumbprint);
                changed |= _Result.Set(Message.Metadata.Fields.GetGetter("ValidDataThumbprint"), a.ValidDataThumbprint != b.ValidDataThumbprint);
                changed |= _Result.Set(Message.Metadata.Fields.GetGetter("Postponed"), a.Postponed != b.Postponed);
                changed |= _Result.Set(Message.Metadata.Fields.GetGetter("MessageDate"), a.MessageDate != b.MessageDate);
                changed |= _Result.Set(Message.Metadata.Fields.GetGetter("ProcessDate"), a.ProcessDate != b.ProcessDate);
                changed |= _Result.Set(Message.Metadata.Fields.GetGetter("Result"), a.Result != b.Result);
                changed |= _Result.Set(Message.Metadata.Fields.GetGetter("RetryCount"), a.RetryCount != b.RetryCount);
                changed |= _Result.Set(Message.Metadata.Fields.GetGetter("Revivable"), a.Revivable != b.Revivable);
                return changed;
            }

            private bool CompareMessage(IReadOnlyList<Message> a, IReadOnlyList<Message> b)
            {
                bool changed = false;
                if (a == b) changed = false;
                else if (a == null || b == null) changed = true;
                else if (a.Count != b.Count) changed = true;
                else
                {
                    for (int i = 0; i < a.Count; i++)
                    {
                        if (CompareMessage(a[i], b[i]))
                        {
                            changed = true;
                            break;
                        }
                    }
                }
                return _Result.Set(Message.Metadata, changed);
            }

            private readonly EntityDiff.Builder _Result = new EntityDiff.Builder();
        }
    }
}
