using Ragtime.Data;
using Ragtime.Client;
using Ragtime.Metadata;
using Ragtime.ViewModel;
using Ragtime.InfoReg;
using Ragtime.Security;
using Ragtime.DataService;
using System;
using System.Data;
using System.Linq;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq.Expressions;
using Newtonsoft.Json;
using LinqToDB;
using LinqToDB.Mapping;
using LiteDB;
using Ragtime.Serialization;
using Filt=Ragtime.Data.DynamicFilter<Ragtime.Debug.ProfilingSession>;
using Filter=Ragtime.Debug.ProfilingSession.Filter;
using static Ragtime.Debug.ProfilingSession;


namespace Ragtime.Debug
{
[GeneratedCode("Ragtime","0"), Metadata.Metadata("H4sIAAAAAAAACo1Uy24TMRTdI/EPlldFIg9aaIM0SVVlEohQUZU0K8TCnXGnVudRPB7U7JqoggWBLGCBWLTAHimUBgpJ21+wv4Rf4HoeoaSCkkXise895/jcM/k5PjeWdz0XPaU8ZIFfxrfyRYyobwU2850yjsRmroSXK0bD3wya1EENu4yXiovFRbNezZXq83dzt82lWq60sriQK9aKd1bma2apNr+A0UPi0XCHWLSMm8QRzKN5k25ETnJSxms82GQusLRoqLlxxWiJgBOHpgWrzGdJEYjDqOELzvyQWWUseEQxKlSMNkNVsiNi5fKDHKmu6soTNUDyXO3JM7UvT+QYNmAtj+RQnupDnPWsuREn7sVOeXJFJ3CagQVKI88jvFP571ajkLUYTQq/22Hl+jUUf+QhFI616COkXqoePE0QdI/kF+jsqp5eI2D6KN/LA/laHgCTxtalak8N1CvVS7Y0CuwO5edYwTP1ArUEsbZru9YW8R2an5qeT73Ot564Lcph/tnGVNYnjfQHHDzCbUYI7nsmv8ljOBmBvK5mTXXKY72K7z0BS9LJ30S6NbFHH58hNYAakDsFwODaKRyN4Eb7gPM9JplgJH+gWY2JRKOQOWkUkqFQK+JMdJDJQrLhUvtCUuqMunYarIaN0XpnB1b3IgbrNsvfZ7ZN/b/U6++sI9QhdOKe38l7KydpOC62gfNc0CmXSQRdBy9met/IYewzGDtUz8G2MTzMtderN+LCesA9IoB3K+BCQ7T0IsGZ4TMhzRp0lbkuC6kV+HaYkdtBBIbMUB/GET3WuZFfYb5gPoykD0riKak+mvNCkDHD0w4p/6cdSZ77kJD4BchwLwGtEmuL+fRKe9/pIEB6+jroOiCXkKpRKAIP7CEZ0EZH0EeP438Nyn39lk9H+4B2UNwcJlGArUL691b5Bd0rGvkRBQAA", true )]
[Metadata.MetadataLocation("Ragtime","Ragtime.Debug.ProfilingSession","Ragtime.Debug.ProfilingSession","C:\\Work\\Ragtime\\Ragtime.PG\\Main\\Ragtime\\Src\\Debug\\ProfilingSession.metadata" )]
    [Metadata.MetadataItem(typeof(Ragtime.Debug.ProfilingSession),"70606dfc-8f29-4d7e-8a63-0e05a2ed8e23","" )]
    [LinqToDB.Mapping.Table(Name = "MiniProfilers", IsColumnAttributeRequired = true)]
    public class ProfilingSession: Ragtime.InfoReg.IItem, Ragtime.Security.IAny
    {
        Guid ΞId;
        System.String ΞName;
        System.DateTime ΞStarted;
        System.Double ΞDurationMilliseconds;
        System.String ΞUser;
        System.String ΞMachineName;
        System.Byte[] ΞCustomData;

        [Client.Ui]
        private static void Clear()
        {
            Data.Database.Execute("TRUNCATE TABLE " + Data.Database.Current.Provider.Ident("MiniProfilerClientTimings"));
            Data.Database.Execute("TRUNCATE TABLE " + Data.Database.Current.Provider.Ident("MiniProfilerTimings"));
            Data.Database.Execute("TRUNCATE TABLE " + Data.Database.Current.Provider.Ident("MiniProfilers"));
        }

        [Client.Ui]
        private static System.Guid GetTrace(Guid sessionId)
        {
            var trace = Table()
                        .Where(_ => _.Id == sessionId)
                        .Select(_ => _.CustomData)
                        .FirstOrDefault();
            if (trace == null) return Guid.Empty;

            var result = new Blob() { MimeType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", FileName = "Trace.xlsx", Durable = false };
            using (var package = new OfficeOpenXml.ExcelPackage())
            {
                var ws = package.Workbook.Worksheets.Add("Трассировка");

                var row = 1;
                var col = 1;
                ws.Cells[row, col++].Value = "Time";
                ws.Cells[row, col++].Value = "Duration";
                ws.Cells[row, col++].Value = "Type";
                ws.Cells[row, col++].Value = "CallId";
                ws.Cells[row, col++].Value = "ClassName";
                ws.Cells[row, col++].Value = "MethodName";
                ws.Cells[row, col++].Value = "Text";
                ws.Cells[row, col++].Value = "LongText";
                ws.Cells[row, col++].Value = "Code";
                row++;

                var records = Trace.Record.Deserialize(trace);
                records.Sort((a, b) => a.N.CompareTo(b.N));

                var startTime = records.Count == 0 ? DateTime.MinValue : records[0].Time;

                var entryRecordsByCallId = new Dictionary<long, Trace.Record>();
                foreach (var record in records)
                {
                    if (record.Type == Trace.RecordType.Entry) entryRecordsByCallId[record.CallId] = record;

                    col = 1;
                    ws.Cells[row, col++].Value = (long)(record.Time - startTime).TotalMilliseconds;
                    if (entryRecordsByCallId.TryGetValue(record.CallId, out var entryRecord))
                    {
                        var dur = (long)(record.Time - entryRecord.Time).TotalMilliseconds;
                        if (dur != 0) ws.Cells[row, col].Value = dur;
                    }

                    col++;
                    ws.Cells[row, col++].Value = record.Type.ToString();
                    ws.Cells[row, col++].Value = record.CallId;
                    ws.Cells[row, col++].Value = record.ClassName;
                    ws.Cells[row, col++].Value = record.MethodName;
                    ws.Cells[row, col++].Value = record.Text;
                    ws.Cells[row, col++].Value = record.LongText;
                    ws.Cells[row, col++].Value = record.Code;
                    row++;
                }

                return result.Set(stream => package.SaveAs(stream));
            }
        }

        //- IItem ----------------------------

        public static Metadata.InfoReg Metadata => Cataloque.GetItem<Metadata.InfoReg>(typeof(ProfilingSession),true);
        public Metadata.InfoReg GetMetadata() => Metadata;


        //- Properties -----------------------

        [Column(Name = "Id", CanBeNull = false, DataType = DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0), ColumnDeclaration(Name = "Id", DataType = DataType.Guid)]
        public Guid Id { get { return ΞId; } set { ΞId = value; } }
        public static Metadata.Field IdMetadata => Metadata.Fields.Get("Id");

        [Column(Name = "Name", CanBeNull = true, DataType = DataType.NVarChar ), ColumnDeclaration(Name = "Name", DataType = DataType.NVarChar, Length = 30, Null = true)]
        public System.String Name { get { return ΞName; } set { ΞName = value; } }
        public static Metadata.Field NameMetadata => Metadata.Fields.Get("Name");

        [Column(Name = "Started", CanBeNull = false, DataType = DataType.DateTime2), ColumnDeclaration(Name = "Started", DataType = DataType.DateTime2)]
        public System.DateTime Started { get { return ΞStarted; } set { ΞStarted = value; } }
        public static Metadata.Field StartedMetadata => Metadata.Fields.Get("Started");

        [Column(Name = "DurationMilliseconds", CanBeNull = false, DataType = DataType.Double), ColumnDeclaration(Name = "DurationMilliseconds", DataType = DataType.Double)]
        public System.Double DurationMilliseconds { get { return ΞDurationMilliseconds; } set { ΞDurationMilliseconds = value; } }
        public static Metadata.Field DurationMillisecondsMetadata => Metadata.Fields.Get("DurationMilliseconds");

        [Column(Name = "User", CanBeNull = true, DataType = DataType.NVarChar ), ColumnDeclaration(Name = "User", DataType = DataType.NVarChar, Length = 30, Null = true)]
        public System.String User { get { return ΞUser; } set { ΞUser = value; } }
        public static Metadata.Field UserMetadata => Metadata.Fields.Get("User");

        [Column(Name = "MachineName", CanBeNull = true, DataType = DataType.NVarChar ), ColumnDeclaration(Name = "MachineName", DataType = DataType.NVarChar, Length = 30, Null = true)]
        public System.String MachineName { get { return ΞMachineName; } set { ΞMachineName = value; } }
        public static Metadata.Field MachineNameMetadata => Metadata.Fields.Get("MachineName");

        [Column(Name = "CustomData", CanBeNull = true, DataType = DataType.VarBinary), ColumnDeclaration(Name = "CustomData", DataType = DataType.VarBinary, Length = 2147483647, Null = true)]
        public System.Byte[] CustomData { get { return ΞCustomData; } set { ΞCustomData = value; } }
        public static Metadata.Field CustomDataMetadata => Metadata.Fields.Get("CustomData");




        //- TABLE ---------------------------------

        public static ITable<ProfilingSession> Table() => Database.GetTable<ProfilingSession>();
        public static ITable<T> Table<T>() where T: ProfilingSession => Database.GetTable<T>();
        public static ITable<ProfilingSession> Table(bool withCalculatedFields) => Database.GetTable<ProfilingSession>();


        //- RULESET -------------------------------

        [GeneratedCode("Ragtime","0")]
        public class RuleSet: IRuleSet
        {
           public FieldState Id = new FieldState { ReadOnly = false, Hidden = true,  Required = false, Recommended = false, Disabled = false };
           public FieldState Name = new FieldState { ReadOnly = false, Hidden = false,  Required = false, Recommended = false, Disabled = false };
           public FieldState Started = new FieldState { ReadOnly = false, Hidden = false,  Required = false, Recommended = false, Disabled = false };
           public FieldState DurationMilliseconds = new FieldState { ReadOnly = false, Hidden = false,  Required = false, Recommended = false, Disabled = false };
           public FieldState User = new FieldState { ReadOnly = false, Hidden = false,  Required = false, Recommended = false, Disabled = false };
           public FieldState MachineName = new FieldState { ReadOnly = false, Hidden = false,  Required = false, Recommended = false, Disabled = false };
           [JsonIgnore] public FieldState CustomData = new FieldState { ReadOnly = false, Hidden = false,  Required = false, Recommended = false, Disabled = false };

            public void ForEach(Action<FieldState> action)
            {
                if (action == null) return;
                action(Id);
                action(Name);
                action(Started);
                action(DurationMilliseconds);
                action(User);
                action(MachineName);
            }

            public void ReadOnly() => ForEach(a => a.ReadOnly = true);

            public void TurnRecommendedIntoRequired() => ForEach(a => { if (a.Recommended == true) a.Required = true; });
        }

        public static RuleSet GetRuleSet(object _entity)
        {
            var result = new RuleSet();
            return result;
        }



        //- GUARD ---------------------------------

        public static UnsecuredGuard Guard => new UnsecuredGuard();


        //- INSTANCE ------------------------------

        public ProfilingSession() {}


        //- RECORDS -------------------------------

        public static IQueryable<ProfilingSession> Records() => Table(true);

        public static IQueryable<ProfilingSession> PermittedRecords() => Records();

        public static ProfilingSession Get(Guid id) { var result = TryGet(id); OperationError.ThrowIf(result == null, "BD5C7A262C66.ProfilingSession", "ProfilingSession: record not found" ); return result; }

        public static ProfilingSession TryGet(Guid id) => Records().Where(_ => _.Id == id).FirstOrDefault();



        //- WRITE ---------------------------------

        public void Write() => Write(new List<ProfilingSession> { this }, rr => { foreach (var r in rr) Database.InsertOrReplace(r); });

        public static Event<InfoReg.WriteEventHandler<ProfilingSession>> BeforeWrite = new();
        public static Event<InfoReg.WriteEventHandler<ProfilingSession>> AfterWrite = new();

        public static void Write(IEnumerable<ProfilingSession> records) => Write(records, rr => Database.Merge(rr, 500));

        static void Write(IEnumerable<ProfilingSession> records, Action<IEnumerable<ProfilingSession>> doWrite)
        {
            Complete(records);
            Validate(records);
            using (var transaction = Database.Current.EnterTransaction(IsolationLevel.Unspecified))
            {
                BeforeWrite.Delegate?.Invoke(records);
                doWrite(records);
                AfterWrite.Delegate?.Invoke(records);
                transaction.Commit();
            }
        }


        //- COMPLETION ----------------------------

        public static void Complete(IEnumerable<ProfilingSession> records)
        {
            if (records != null)
            {
                ApplyRules(records);
            }
        }

        public static void ApplyRules(IEnumerable<ProfilingSession> records)
        {
            if (records != null)
            {
                foreach (var record in records)
                {

                }
            }
        }


        //- VALIDATION ----------------------------

        public static void Validate(IEnumerable<ProfilingSession> records)
        {
            if (records != null)
            {
                foreach (var record in records)
                {
                    ApplicationError.ThrowIf(record.Name != null && record.Name.Length > 30, () => "Поле 'Имя' слишком длинное. ");
                    ApplicationError.ThrowIf(record.User != null && record.User.Length > 30, () => "Поле 'Пользователь' слишком длинное. ");
                    ApplicationError.ThrowIf(record.MachineName != null && record.MachineName.Length > 30, () => "Поле 'Компьютер' слишком длинное. ");
                }
            }
        }


        //- DELETE --------------------------------

        public void Delete()
        {
            var filter = new Filter { Id = this.Id };
            Delete(filter);
        }

        public static void Delete(Guid? id = null) { Delete(new Filter { Id = id }); }

        public static void Delete(Filter filter)
        {
            using (var transaction = Database.Current.EnterTransaction(IsolationLevel.Unspecified))
            {
                BeforeDelete.Delegate?.Invoke(filter);
                var records = Records();
                if (filter.Id != null) records = records.Where(_ => _.Id == filter.Id);
                if (filter.IdSet != null) records = records.Where(_ => filter.IdSet.Contains(_.Id));
                records.Delete();
                AfterDelete.Delegate?.Invoke(filter);
                transaction.Commit();
            }
        }

        public class Filter
        {
           public Guid? Id;
           public Guid[] IdSet;
        }

        public static Event<InfoReg.DeleteEventHandler<Filter>>  BeforeDelete = new();
        public static Event<InfoReg.DeleteEventHandler<Filter>> AfterDelete = new();


        //- SERVICE -------------------------------

        [DataService.Service("Ragtime.Debug.ProfilingSession")]
        internal class ΞDataServiceΞ
        {
            [DataService.Method]
            public static void Query(Call call)
            {
                var result = ProfilingSession.PermittedRecords().Where(call.TryGetParam<Filt>("filter")).ToArray();
                call.SetResult(result, new SerializerSettings(false, true, default, false, false, true, false, TypeNameHandling.None, null, NullValueHandling.Include, null));
            }
        }



        //- MODULE -------------------------------

        [Runtime.Init]
        static void Initialize()
        {

        }


    }

}
