namespace Ragtime.Config
{
    using System;
    using System.CodeDom.Compiler;
    using System.Linq;
    using System.Linq.Expressions;
    using System.ComponentModel;
    using System.Data;
    using System.Collections.Generic;
    using Ragtime;
    using Ragtime.Data;
    using Ragtime.DataService;
    using Ragtime.Runtime;
    using Ragtime.Client;
    using Ragtime.Serialization;
    using Ragtime.Metadata;
    using Ragtime.Security;
    using Ragtime.ViewModel;
    using Ragtime.Presentation;
    using Microsoft.Extensions.Caching.Memory;
    using LinqToDB.Mapping;
    using LinqToDB;

    [GeneratedCode("Ragtime", "0")]
    [Metadata("H4sIAAAAAAAACqWTT0vjQBTAv8owZ/tvt1iFpCLNKmFZhdo9LVKG9CUMpJkymS52T+pFxIIXT16Ehb0XQayt1a8w80n2K+xLTFzdrB70kMyf997v/Z3f83trba8fku8gYy4im9bKVUog8kSPR4FNh8ovrdC1puVGvmhDQNyeTevV1qqz2mqUluv4q9eqy6X16gen9LHmNBq19cYnvKJki/UhHjAPbNpmgeJ9KLdE5PPgQWTTHSUkC4A2LUd4Tf3L7OuJXuipnuupOdZXBA8Tc2AOUXCnr/TMqiSKVmaXUTJ294HdzaGkgorgDSVXI7I5ZBLjTpdUssEh7GWAzmgALl4na6LDcY9+bKp/Yiz3z6O40TM9LSC+xiDb4P+PcYFGczPW17heIugQE8HzEjFHZmxOi/RJge4wxXJ0rCT2hZIszfIO/4G3fbaX+ztLa7gwJ//WL4vcjRTIiIU2VXIIBV9fsO/+CD1C7jHZd7DA274fg3riBlOZEKzQtb7FnBbpNzWnLyAfS4S/jvg7EnmPyolCTj9H9t1TNs5EgdtiA4Uj+2JllJCATfdZGBfzdCD2JH8HwPXearkhwh6+tufG33ZfM/8MI5Ii4nxclx7rieJK9jibfwD4+o6nzwMAAA==", true)]
    [MetadataLocation("Ragtime", "Ragtime.Config.Storage", "Ragtime.Config.Storage", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime\Src\Config\Storage.metadata")]
    [MetadataItem(typeof(Storage), "40c9d9c7-64c7-4106-a02d-31d771a7e410", "")]
    [Table("Ragtime_Config_Storage", IsColumnAttributeRequired = true)]
    public class Storage : IGuardedConfig, Ragtime.InfoReg.IItem, IAny
    {
        private const int CACHE_MINUTES = 15;
        private static readonly Microsoft.Extensions.Caching.Memory.MemoryCache _Cache = new Microsoft.Extensions.Caching.Memory.MemoryCache(new MemoryCacheOptions());

        public static T Get<T>() where T : IConfig, new()
        {
            return GetUser<T>(User.Current.Ref);
        }

        public static T GetUser<T>(Guid userRef) where T : IConfig, new()
        {
            var item = Cataloque.GetItem<Ragtime.Metadata.Config>(typeof(T), throwException: true);
            if (item.CanBeUser == false)
                return (T)Ragtime.Config.Storage.Read(item.Id, Guid.Empty, create: true);
            return (T)Ragtime.Config.Storage.GetUser(typeId: item.Id, userRef: userRef);
        }

        internal static string[] GetFolders(Ragtime.Metadata.Config item)
        {
            return (item.Group ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).ToArray();
        }

        private static object GetUser(Guid typeId, Guid userRef)
        {
            return _Cache.GetOrCreate(key: GetMergedKey(typeId: typeId, userRef: userRef), e =>
            {
                var global = Ragtime.Config.Storage.Read(typeId, Guid.Empty, create: true);
                // A copy: the merge below must not change the cached global value.
                var storage = Ragtime.Serialization.Service.Deserialize(global.GetType(), Ragtime.Serialization.Service.Serialize(global));
                if (userRef != Guid.Empty)
                {
                    var user = Ragtime.Config.Storage.Read(typeId, userRef, create: false);
                    if (user != null)
                        (storage as IConfig).Merge(user);
                }
                e.Value = storage;
                e.SlidingExpiration = TimeSpan.FromMinutes(Ragtime.Config.Storage.CACHE_MINUTES);
                return storage;
            });
        }

        public static object Read(Guid typeId, Guid userRef, bool create = true)
        {
            var type = Cataloque.GetType(typeId, throwException: true);
            var data = _Cache.GetOrCreate(key: GetRawKey(typeId: typeId, userRef: userRef), e =>
            {
                var text = Ragtime.Config.Storage.TryGet(typeId, userRef)?.Data;
                var value = text == null ? null : Ragtime.Serialization.Service.Deserialize(type, text);
                e.Value = value;
                e.SlidingExpiration = TimeSpan.FromMinutes(Ragtime.Config.Storage.CACHE_MINUTES);
                return value;
            });
            if (data == null && create)
                data = System.Activator.CreateInstance(type);
            return data;
        }

        #region UI

        [Ui]
        private static Ragtime.Config.Storage[] GetList(Guid[] typeIds)
        {
            var requested = new HashSet<Guid>(typeIds ?? new Guid[0]);
            Func<Guid, bool> isRequested = typeId => requested.Count == 0 || requested.Contains(typeId);
            var types = Cataloque.GetItems<Ragtime.Metadata.Config>();
            var r = new List<Ragtime.Config.Storage>();
            foreach (var item in types)
            {
                if (!isRequested(item.Id))
                    continue;
                var storage = new Ragtime.Config.Storage
                {
                    TypeId = item.Id,
                    Caption = item.Ui.Caption,
                    Description = item.Doc.Remarks,
                    Icon = item.Ui.Icon,
                    Folders = Ragtime.Config.Storage.GetFolders(item)
                };
                var permitted = item.CanBeUser || Guard.Permitted(storage, new ViewAction());
                if (permitted)
                    r.Add(storage);
            }
            return r.ToArray();
        }

        [Ui]
        private static object Get(Guid typeId, Scope scope)
        {
            Ragtime.Config.Storage.CheckPermission(typeId, scope, new ViewAction(), throwException: true);
            return scope == Scope.User
                ? Ragtime.Config.Storage.GetUser(typeId: typeId, userRef: User.Current.Ref)
                : (object)Ragtime.Config.Storage.Read(typeId: typeId, userRef: Guid.Empty, create: true);
        }

        [Ui]
        private static object Write(Guid typeId, Scope scope, string value)
        {
            Ragtime.Config.Storage.CheckPermission(typeId, scope, new UpdateAction(), throwException: true);
            var type = Cataloque.GetType(typeId, throwException: true);
            var item = Ragtime.Serialization.Service.Deserialize(type, value) as IConfig;
            item.Complete();
            item.Validate();
            if (scope == Scope.User)
            {
                var storage = Ragtime.Config.Storage.Read(typeId, Guid.Empty, create: true);
                item.Diff(storage);
            }
            var userRef = scope == Scope.Global ? Guid.Empty : User.Current.Ref;
            var storages = new List<Ragtime.Config.Storage>
            {
                new Ragtime.Config.Storage
                {
                    TypeId = typeId,
                    UserRef = userRef,
                    Data = Ragtime.Serialization.Service.Serialize(item),
                    ModifyDate = Context.Current.Now,
                    ModifyUserRef = User.Current.Ref
                }
            };
            Ragtime.Config.Storage.Write(storages);
            Ragtime.Config.Storage.ClearCache(typeId, userRef);
            return Ragtime.Config.Storage.Get(typeId, scope);
        }

        [Ui]
        private static object GetRuleSet(Guid typeId, Scope scope, string value)
        {
            var type = Cataloque.GetType(typeId, throwException: true);
            var item = Ragtime.Serialization.Service.Deserialize(type, value) as IConfig;
            var ruleSet = item.GetRuleSet();
            if (!Ragtime.Config.Storage.CheckPermission(typeId, scope, new UpdateAction(), throwException: false))
                ruleSet.ReadOnly();
            return ruleSet;
        }

        [Ui]
        private static bool CanViewGlobal(Guid typeId)
        {
            return Guard.Permitted(new Ragtime.Config.Storage
            {
                TypeId = typeId
            }, new ViewAction());
        }

        private static bool CheckPermission(Guid typeId, Scope scope, IAction action, bool throwException = true)
        {
            var config = new Ragtime.Config.Storage
            {
                TypeId = typeId,
                UserRef = scope == Scope.User ? User.Current.Ref : Guid.Empty
            };
            if (throwException)
            {
                Guard.CheckPermission(config, action);
                return true;
            }
            return Guard.Permitted(config, action);
        }


        #endregion

        private static string GetRawKey(Guid typeId, Guid userRef)
        {
            return "Ragtime.Config(" + typeId + ")/" + userRef + "/raw";
        }

        private static string GetMergedKey(Guid typeId, Guid userRef)
        {
            return "Ragtime.Config(" + typeId + ")/" + userRef + "/merged";
        }

        private static void ClearCache(Guid typeId, Guid userRef)
        {
            _Cache.Remove(GetRawKey(typeId, Guid.Empty));
            _Cache.Remove(GetRawKey(typeId, userRef));
            _Cache.Remove(GetMergedKey(typeId, userRef));
            // Every user's merged value holds the global one.
            if (userRef == Guid.Empty)
                _Cache.Clear();
        }

        public static Event<Ragtime.InfoReg.WriteEventHandler<Ragtime.Config.Storage>> BeforeWrite = new Event<Ragtime.InfoReg.WriteEventHandler<Ragtime.Config.Storage>>();
        public static Event<Ragtime.InfoReg.WriteEventHandler<Ragtime.Config.Storage>> AfterWrite = new Event<Ragtime.InfoReg.WriteEventHandler<Ragtime.Config.Storage>>();
        public static Event<Ragtime.InfoReg.DeleteEventHandler<Ragtime.Config.Storage.Filter>> BeforeDelete = new Event<Ragtime.InfoReg.DeleteEventHandler<Ragtime.Config.Storage.Filter>>();
        public static Event<Ragtime.InfoReg.DeleteEventHandler<Ragtime.Config.Storage.Filter>> AfterDelete = new Event<Ragtime.InfoReg.DeleteEventHandler<Ragtime.Config.Storage.Filter>>();

        public static Ragtime.Metadata.InfoReg Metadata => Cataloque.GetItem<Ragtime.Metadata.InfoReg>(typeof(Ragtime.Config.Storage), throwException: true);
        public Ragtime.Metadata.InfoReg GetMetadata() => Metadata;

        #region Data

        private Guid ΞLabelThumbprint;
        private Guid ΞTypeId;
        private Guid ΞUserRef;
        private string ΞData;
        private DateTimeOffset ΞModifyDate;
        private Guid ΞModifyUserRef;
        private Ragtime.Security.User ΞModifyUser;
        private string ΞCaption;
        private string ΞDescription;
        private string ΞIcon;
        private string[] ΞFolders;

        [Column("LabelThumbprint", CanBeNull = false, DataType = DataType.Guid)]
        [ColumnDeclaration(Name = "LabelThumbprint", DataType = LinqToDB.DataType.Guid)]
        public Guid LabelThumbprint
        {
            get { return ΞLabelThumbprint; }
            set { ΞLabelThumbprint = value; }
        }
        public static Ragtime.Metadata.Field LabelThumbprintMetadata => Metadata.Fields.Get(nameof(LabelThumbprint));

        [Column("TypeId", CanBeNull = false, IsPrimaryKey = true, PrimaryKeyOrder = 0, DataType = DataType.Guid)]
        [ColumnDeclaration(Name = "TypeId", DataType = LinqToDB.DataType.Guid)]
        public Guid TypeId
        {
            get { return ΞTypeId; }
            set { ΞTypeId = value; }
        }
        public static Ragtime.Metadata.Field TypeIdMetadata => Metadata.Fields.Get(nameof(TypeId));

        [Column("UserRef", CanBeNull = false, IsPrimaryKey = true, PrimaryKeyOrder = 1, DataType = DataType.Guid)]
        [ColumnDeclaration(Name = "UserRef", DataType = LinqToDB.DataType.Guid)]
        public Guid UserRef
        {
            get { return ΞUserRef; }
            set { ΞUserRef = value; }
        }
        public static Ragtime.Metadata.Field UserRefMetadata => Metadata.Fields.Get(nameof(UserRef));

        [Column("Data", CanBeNull = true, DataType = DataType.NVarChar)]
        [ColumnDeclaration(Name = "Data", DataType = LinqToDB.DataType.NVarChar, Null = true, Length = 2147483647)]
        public string Data
        {
            get { return ΞData; }
            set { ΞData = value; }
        }
        public static Ragtime.Metadata.Field DataMetadata => Metadata.Fields.Get(nameof(Data));

        [Column("ModifyDate", CanBeNull = false, DataType = DataType.DateTimeOffset)]
        [ColumnDeclaration(Name = "ModifyDate", DataType = LinqToDB.DataType.DateTimeOffset)]
        public DateTimeOffset ModifyDate
        {
            get { return ΞModifyDate; }
            set { ΞModifyDate = value; }
        }
        public static Ragtime.Metadata.Field ModifyDateMetadata => Metadata.Fields.Get(nameof(ModifyDate));

        [Column("ModifyUserRef", CanBeNull = false, DataType = DataType.Guid)]
        [ColumnDeclaration(Name = "ModifyUserRef", DataType = LinqToDB.DataType.Guid)]
        public Guid ModifyUserRef
        {
            get { return ΞModifyUserRef; }
            set { ΞModifyUserRef = value; }
        }
        public static Ragtime.Metadata.Field ModifyUserRefMetadata => Metadata.Fields.Get(nameof(ModifyUserRef));

        [Association(ThisKey = "ModifyUserRef", OtherKey = "Ref", CanBeNull = true)]
        public Ragtime.Security.User ModifyUser
        {
            get { return CodeHelper.GetCached(ModifyUserRef, ref ΞModifyUser); }
            set { CodeHelper.SetCached(ref ΞModifyUser, value, a => ModifyUserRef = a); }
        }

        public string ModifyUserPresentation => Ragtime.Presentation.Service.Get(new Guid("59326d0b-1eb1-4c24-944c-cd24c2206de4"), ModifyUserRef);

        public string Caption
        {
            get
            {
                if (GetHasValue(0) == false)
                    SetHasValue(0);
                return ΞCaption;
            }
            set
            {
                ΞCaption = value;
                SetHasValue(0);
            }
        }
        public static Ragtime.Metadata.Field CaptionMetadata => Metadata.Fields.Get(nameof(Caption));

        public string Description
        {
            get
            {
                if (GetHasValue(1) == false)
                    SetHasValue(1);
                return ΞDescription;
            }
            set
            {
                ΞDescription = value;
                SetHasValue(1);
            }
        }
        public static Ragtime.Metadata.Field DescriptionMetadata => Metadata.Fields.Get(nameof(Description));

        public string Icon
        {
            get
            {
                if (GetHasValue(2) == false)
                    SetHasValue(2);
                return ΞIcon;
            }
            set
            {
                ΞIcon = value;
                SetHasValue(2);
            }
        }
        public static Ragtime.Metadata.Field IconMetadata => Metadata.Fields.Get(nameof(Icon));

        public string[] Folders
        {
            get
            {
                if (GetHasValue(3) == false)
                    SetHasValue(3);
                return ΞFolders;
            }
            set
            {
                ΞFolders = value;
                SetHasValue(3);
            }
        }
        public static Ragtime.Metadata.Field FoldersMetadata => Metadata.Fields.Get(nameof(Folders));


        [GeneratedCode("Ragtime", "0")]
        public class RuleSet : IRuleSet
        {

            //--------------- Data -----------------

            [Newtonsoft.Json.JsonIgnore]
            public FieldState LabelThumbprint = new FieldState
            {
                ReadOnly = false,
                Hidden = true,
                Required = false,
                Recommended = false,
                Disabled = false
            };

            public FieldState TypeId = new FieldState
            {
                ReadOnly = false,
                Hidden = false,
                Required = false,
                Recommended = false,
                Disabled = false
            };

            public FieldState UserRef = new FieldState
            {
                ReadOnly = false,
                Hidden = false,
                Required = false,
                Recommended = false,
                Disabled = false
            };

            [Newtonsoft.Json.JsonIgnore]
            public FieldState Data = new FieldState
            {
                ReadOnly = false,
                Hidden = false,
                Required = false,
                Recommended = false,
                Disabled = false
            };

            public FieldState ModifyDate = new FieldState
            {
                ReadOnly = false,
                Hidden = false,
                Required = false,
                Recommended = false,
                Disabled = false
            };

            public FieldState ModifyUser = new FieldState
            {
                ReadOnly = false,
                Hidden = false,
                Required = false,
                Recommended = false,
                Disabled = false
            };

            public FieldState Caption = new FieldState
            {
                ReadOnly = false,
                Hidden = false,
                Required = false,
                Recommended = false,
                Disabled = false
            };

            public FieldState Description = new FieldState
            {
                ReadOnly = false,
                Hidden = false,
                Required = false,
                Recommended = false,
                Disabled = false
            };

            public FieldState Icon = new FieldState
            {
                ReadOnly = false,
                Hidden = false,
                Required = false,
                Recommended = false,
                Disabled = false
            };

            public FieldState Folders = new FieldState
            {
                ReadOnly = false,
                Hidden = false,
                Required = false,
                Recommended = false,
                Disabled = false
            };

            //--------------- Methods -----------------

            public void ForEach(Action<FieldState> action)
            {
                if (action == null)
                    return;
                action(TypeId);
                action(UserRef);
                action(ModifyDate);
                action(ModifyUser);
                action(Caption);
                action(Description);
                action(Icon);
                action(Folders);
            }
            public void ReadOnly() => ForEach(a => a.ReadOnly = true);
            public void TurnRecommendedIntoRequired() => ForEach(a => { if (a.Recommended == true) a.Required = true; });
        }

        private bool GetHasValue(int flag) { return ΞHasValue[(1 << flag)]; }

        private void SetHasValue(int flag, bool value = true) { ΞHasValue[(1 << flag)] = value; }

        private System.Collections.Specialized.BitVector32 ΞHasValue;


        public static ITable<Ragtime.Config.Storage> Table() { return Database.GetTable<Ragtime.Config.Storage>(); }

        public static ITable<T> Table<T>() where T : Ragtime.Config.Storage { return Database.GetTable<T>(); }

        public static ITable<Ragtime.Config.Storage> Table(bool withCalculatedFields) { return Database.GetTable<Ragtime.Config.Storage>(); }


        /// <summary>Rules of the entity</summary>
        public static Ragtime.Config.Storage.RuleSet GetRuleSet(object _entity)
        {
            var rules = new Ragtime.Config.Storage.RuleSet
            {

            };
            return rules;
        }

        public static Guard Guard { get { return new Guard(); } }

        #endregion
        #region Static functions

        public static IQueryable<Ragtime.Config.Storage> Records() => Table(withCalculatedFields: true);
        /// <summary>Read only records - based on permissions stored in security labels</summary>
        public static IQueryable<Ragtime.Config.Storage> PermittedRecords() => Guard.Permitted(Records(), e => e.LabelThumbprint);
        /// <summary>Get a record. Throw an exception if does not exist</summary>
        public static Ragtime.Config.Storage Get(Guid typeId, Guid userRef)
        {
            var r = TryGet(typeId, userRef);
            OperationError.ThrowIf(r == null, "BD5C7A262C66.Storage", "Storage: record not found");
            return r;
        }

        /// <summary>Try to get a record</summary>
        public static Ragtime.Config.Storage TryGet(Guid typeId, Guid userRef)
        {
            var q = from _ in Records()
                    where _.TypeId == typeId
                       && _.UserRef == userRef
                    select _;
            return q.FirstOrDefault();
        }

        /// <summary>Write a single record. The values is kept in the storage forever.</summary>
        public void Write() => Write(new List<Ragtime.Config.Storage> { this }, rr =>
        {
            foreach (var r in rr)
            {
                Database.InsertOrReplace(r);
            }
        });

        /// <summary>Bulk write records. The values is kept in the storage forever.</summary>
        public static void Write(IEnumerable<Ragtime.Config.Storage> records)
        {
            Write(records, rr => Database.Merge(rr, 500));
        }

        /// <summary>Bulk write records. The values is kept in the storage forever.</summary>
        private static void Write(IEnumerable<Ragtime.Config.Storage> records, Action<IEnumerable<Ragtime.Config.Storage>> doWrite)
        {
            Complete(records);
            Validate(records);
            using (var scope = Database.Current.EnterTransaction(IsolationLevel.Unspecified))
            {
                BeforeWrite.Delegate?.Invoke(records);
                doWrite(records);
                AfterWrite.Delegate?.Invoke(records);
                scope.Commit();
            }
        }

        /// <summary>Apply rules and compelte records for writing.</summary>
        public static void Complete(IEnumerable<Ragtime.Config.Storage> records)
        {
            if (records == null)
                return;
            ApplyRules(records);
        }

        /// <summary>Apply rules and compelte records for writing.</summary>
        public static void ApplyRules(IEnumerable<Ragtime.Config.Storage> records)
        {
            if (records == null)
                return;
            foreach (var r in records)
            {
                r.LabelThumbprint = Guard.CreateLabel(r);
            }
        }

        /// <summary>Check correctness of records before write.</summary>
        public static void Validate(IEnumerable<Ragtime.Config.Storage> records)
        {
            if (records == null)
                return;
            foreach (var r in records)
            {
            }
        }

        /// <summary>Delete current record.</summary>
        public void Delete()
        {
            var filter = new Filter
            {
                TypeId = TypeId,
                UserRef = UserRef
            };
            Ragtime.Config.Storage.Delete(filter);
        }

        /// <summary>Delete records based on filter provided.</summary>
        public static void Delete(Guid? typeId = null, Guid? userRef = null)
        {
            Delete(new Filter
            {
                TypeId = typeId,
                UserRef = userRef
            });
        }

        /// <summary>Delete records based on filter provided.</summary>
        public static void Delete(Filter filter)
        {
            using (var scope = Database.Current.EnterTransaction(IsolationLevel.Unspecified))
            {
                BeforeDelete.Delegate?.Invoke(filter);
                var query = Records();
                if (filter.TypeId != null)
                    query = from _ in query where _.TypeId == filter.TypeId select _;
                if (filter.UserRef != null)
                    query = from _ in query where _.UserRef == filter.UserRef select _;
                if (filter.TypeIdSet != null)
                    query = from _ in query where filter.TypeIdSet.Contains(_.TypeId) select _;
                if (filter.UserRefSet != null)
                    query = from _ in query where filter.UserRefSet.Contains(_.UserRef) select _;
                query.Delete();
                AfterDelete.Delegate?.Invoke(filter);
                scope.Commit();
            }
        }

        public class Filter
        {
            #region Working variables

            public Guid? TypeId;
            public Guid[] TypeIdSet;
            public Guid? UserRef;
            public Guid[] UserRefSet;
            #endregion
        }
        #endregion
        public Storage()
        {
        }
        [ServiceAttribute("Ragtime.Config.Storage")]
        internal class ΞDataServiceΞ
        {
            [MethodAttribute]
            public static void Query(Call call)
            {
                var r = PermittedRecords().Where(call.TryGetParam<DynamicFilter<Ragtime.Config.Storage>>("filter")).ToArray();
                call.SetResult(r, new SerializerSettings(false, true, default(SerializationDepth), false, false, true, false, Newtonsoft.Json.TypeNameHandling.None, null, Newtonsoft.Json.NullValueHandling.Include, null));
            }
        }
        [InitAttribute]
        private static void Initialize()
        {
        }
    }
}
namespace Ragtime.Config
{
    using System;
    using System.CodeDom.Compiler;
    using Ragtime.Metadata;

    /// <summary>Non-managed values for backward link to metadata</summary>
    [GeneratedCode("Ragtime", "0")]
    public static class ScopeMetadata
    {
        public static Ragtime.Metadata.Enum Get() => Cataloque.GetItem<Ragtime.Metadata.Enum>(id: new Guid("18cf83ac-2efd-48d6-8227-8e21d193d89f"), throwException: true);
        public static Ragtime.Metadata.EnumMember GetMember(int value) => Get().Members.Get(value);
        public static Ragtime.Metadata.EnumMember GetMember(Ragtime.Config.Scope value) => Get().Members.Get((int)value);
    }
}
