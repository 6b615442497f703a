using System;
using System.Collections.Concurrent;
using System.Linq;
using System.CodeDom.Compiler;
using Newtonsoft.Json;
using System.Dynamic;
using LinqToDB.Mapping;
using Ragtime;
using Ragtime.Client;
using Ragtime.Data;
using Ragtime.Dev;
using Ragtime.Metadata;
using Ragtime.Presentation;
using Ragtime.Runtime;
using Ragtime.Security;
using Ragtime.ViewModel;

namespace Ragtime.EditLock {
    /// <summary>
    /// Ограничивает одновременное изменения данных несколькими клиентами
    /// </summary>
    [GeneratedCode("Ragtime", "0")]
    [Ragtime.Metadata.MetadataItemAttribute(typeof(Lock), "958b726e-46e6-4d2b-ba98-0c0b7a2536ff", "")]
    [MetadataLocationAttribute("Ragtime", "Ragtime.EditLock.Lock", "Ragtime.EditLock.Lock",
        @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime\Src\EditLock\Lock.metadata")]
    [Ragtime.Metadata.MetadataAttribute("H4sIAAAAAAAACoVTy27TQBT9ldGsQKqTENo0lWxXeUIEKqhNPmBkjyMLx7bsMSK7tEUCsYnKCrFjxQrJBUyjuk1+YeZL+AXuOHWiPEQ2M2de59zHmb/pTD1+N3DQWxqEtudq+EmhhBF1Dc+03b6GI2YpVXysq03CSMMhYYg6poaPDqr1w3KlpexXWhVlv1muK/XaUVUpNUr1w1r54Gml3cbohAxo6BODaviU9Jk9oIWWabOXnvEG66o81SVWixlUezZqEJ9lYfArnvIpv+UTMYL5J6AYAUz4bx7zW3GxOIj5PeAxzt++dqKAOFsZJjsYOoaUtgiyiOLIIFFRV9s2dcwsFQ13TIy6Qx/Qs8gG3PQMuYn49aYWRj278Nw2TQqcLIjoBtsLOszpQhZAuR8I+RcIMeH3WYjv+UTmDngqRitC4hIu3cHqF58imK7FJ9iQicW7tc8YYVGYy+erufw3kDoXF2Is68IT9AjmmM8gtQnoJWK0h8SlOOczwB/hbLqH4CSF8s4viQ+whCcIhgSihHrLrce7o+qFNDilFkYwdL2la86oEQU2GxbkhYxmaZSvsjSI30CI612Iebot8YCBmWmeu8RdEHllWSFla+SfM8PcibHMRWYBlDKxrf1eU+qSoC8JVzu8Qv/9f7FDYTc4a77fcUNGXIMuvbhqnh9AcpM5Y8ZTMZammbdO8v+Rvnowu8to4MqfsmhFcfHJ9X8ALsh5GQQAAA==", true)]
    [LinqToDB.Mapping.TableAttribute("Lock", IsColumnAttributeRequired = true)]
    public class Lock
    {
        
        private static System.Collections.Concurrent.ConcurrentDictionary<string, Ragtime.EditLock.Lock> _ByKey;
        
        private static System.Collections.Concurrent.ConcurrentDictionary<System.Guid, Ragtime.EditLock.Lock> _ById;
        
        static Lock() {
            _ByKey = new System.Collections.Concurrent.ConcurrentDictionary<string, Ragtime.EditLock.Lock>(System.StringComparer.InvariantCultureIgnoreCase);
            _ById = new System.Collections.Concurrent.ConcurrentDictionary<System.Guid, Ragtime.EditLock.Lock>();
        }
        /// <summary>
        /// Пытается установить блокировку на этом сервере
        /// Если блокировка установлена, то предоставляет ее
        /// Если блокировка является устаревшей, то пытается установить новую
        /// Когда изменения закончены или больше не нужны, то следует сделать Release
        /// </summary>
        /// <param name="key">что блокируем (например, документ, принадлежащий клубу или партнёру)</param>
        /// <param name="target">что показывать в списках заблокированных</param>
        public static Ragtime.EditLock.Lock Obtain(string key, string target) {
            Ragtime.EditLock.Lock lockValue;
            Ragtime.EditLock.Lock foundValue = null;
            lock (_ByKey) {
            if (_ByKey.TryGetValue(key, out foundValue)) {
                if (foundValue.Outdated) {
                    Remove(foundValue);
                    foundValue = null;
                }
            }
            if (foundValue != null) {
                // Повторно получили доступ к блокировке
                lockValue = foundValue.Clone();
                lockValue.Status = Status.Locked;
            }
            else {
                foundValue = new Ragtime.EditLock.Lock {
                        Id = System.Guid.NewGuid(), Key = key, Status = Status.Ok, UserRef = Ragtime.Security.User.Current.Ref,
                        StartDate = System.DateTimeOffset.Now, Target = target,
                        AppInstanceId = Ragtime.Application.CurrentInstanceId
                    };
                Add(foundValue);
                lockValue = foundValue.Clone();
            }
            }
            return lockValue;
        }
        
        /// <summary>
        /// Снимает блокировку (только локальную, хранящуюся на этом сервере)
        /// </summary>
        /// <param name="id">Ref блокировки</param>
        [Ragtime.Client.UiAttribute]
        public static void Release(System.Guid id) {
            Ragtime.EditLock.Lock foundValue = null;
            if (_ById.TryGetValue(id, out foundValue)) { Remove(foundValue); }
        }
        /// <summary>
        /// Вызывает Release поочередно на каждый id
        /// </summary>
        [Ragtime.Client.UiAttribute]
        public static void ReleaseAll(System.Guid[] ids) {
            foreach (System.Guid id in ids) { Release(id); }
        }
        [Ragtime.Client.UiAttribute]
        public static Ragtime.EditLock.Lock[] GetList() {
            return _ById.Values.Select(a => a.Clone()).OrderBy(a => a.Target).ToArray();
        }
        /// <summary>
        /// Получает текущее состояние указанного ключа
        /// </summary>
        public static Ragtime.EditLock.Lock Get(System.Guid id) {
            Ragtime.EditLock.Lock foundValue = null;
            if (_ById.TryGetValue(id, out foundValue)) {
                if (foundValue.Outdated) {
                    Remove(foundValue);
                    foundValue = null;
                }
            }
            return foundValue?.Clone();
        }
        
        /// <summary>
        /// Получает текущее состояние по идентификатору или устанавливает новую блокировку по ключу (при отсутствии предыдущей)
        /// </summary>
        public static Ragtime.EditLock.Lock GetOrObtain(System.Guid id, string key, string target) {
            Ragtime.EditLock.Lock lockValue = Get(id);
            if (lockValue == null) { lockValue = Obtain(key, target); }
            return lockValue;
        }
        
        private static void Remove(Ragtime.EditLock.Lock value) {
            if (value != null) {
                Ragtime.EditLock.Lock tempValue;
                _ByKey.TryRemove(value.Key, out tempValue);
                _ById.TryRemove(value.Id, out tempValue);
            }
        }
        
        private static void Add(Ragtime.EditLock.Lock value) {
            if (value != null) {
                _ByKey.TryAdd(value.Key, value);
                _ById.TryAdd(value.Id, value);
            }
        }
        
        private Ragtime.EditLock.Lock Clone() { return ((Ragtime.EditLock.Lock)(this.MemberwiseClone())); }
        
        public bool Outdated { get { return !Ragtime.Application.IsAlive(this.AppInstanceId); } }
        
        [Ragtime.Runtime.InitAttribute()]
        private static void Initialize() {
            // Очищает блокировки от приложения, которое завершило работу
            Application.OnInstanceStop += (instanceId) => {
                foreach (Lock lockValue in _ById.Values.ToArray()) {
                    if (lockValue.AppInstanceId == instanceId) { Remove(lockValue); }
                }
            };
        }
        /// <summary>
        /// Свойства класса или сущности, хранящиеся в Ragtime.Metadata.Cataloque
        /// </summary>
        public static Ragtime.Metadata.DataClass Metadata { get {
                    return Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.DataClass>(typeof(Ragtime.EditLock.Lock), true);
                } }
        
        public Ragtime.Metadata.DataClass GetMetadata() { return Metadata; }
        
        private System.Guid ΞId;
        
        /// <summary>
        /// Ref
        /// </summary>
        [Ragtime.Data.ColumnDeclarationAttribute(Name="Id", DataType = LinqToDB.DataType.Guid)]
        [LinqToDB.Mapping.ColumnAttribute("Id", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
        public System.Guid Id {
            get {
                return this.ΞId;
            }
            set {
                this.ΞId = value;
            }
        }
        
        public static Ragtime.Metadata.Field IdMetadata { get {
                    return ((Ragtime.Metadata.Field)(Metadata.Fields.Get("Id")));
                } }
        
        private string ΞKey;
        
        /// <summary>
        /// Ключ
        /// </summary>
        [Ragtime.Data.ColumnDeclarationAttribute(Name="Key", DataType = LinqToDB.DataType.NVarChar, Null = true, Length = 30)]
        [LinqToDB.Mapping.ColumnAttribute("Key", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
        public string Key {
            get {
                return this.ΞKey;
            }
            set {
                this.ΞKey = value;
            }
        }
        
        public static Ragtime.Metadata.Field KeyMetadata { get {
                    return ((Ragtime.Metadata.Field)(Metadata.Fields.Get("Key")));
                } }
        
        private Ragtime.EditLock.Status ΞStatus;
        
        /// <summary>
        /// Статус
        /// </summary>
        [Ragtime.Data.ColumnDeclarationAttribute(Name="Status", DataType = LinqToDB.DataType.Int16)]
        [LinqToDB.Mapping.ColumnAttribute("Status", CanBeNull = false, DataType = LinqToDB.DataType.Int16)]
        public Ragtime.EditLock.Status Status {
            get {
                return this.ΞStatus;
            }
            set {
                this.ΞStatus = value;
            }
        }
        
        public static Ragtime.Metadata.Field StatusMetadata { get {
                    return ((Ragtime.Metadata.Field)(Metadata.Fields.Get("Status")));
                } }
        
        public string StatusPresentation { get {
                    return ((string)(Ragtime.Presentation.Service.Get(System.Guid.Parse("bba328ee-4584-4a03-951a-41a6fcbe28ca"), Status)));
                } }
        
        private System.Guid ΞUserRef;
        
        /// <summary>
        /// Пользователь
        /// </summary>
        [Ragtime.Data.ColumnDeclarationAttribute(Name="UserRef", DataType = LinqToDB.DataType.Guid)]
        [LinqToDB.Mapping.ColumnAttribute("UserRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
        public System.Guid UserRef {
            get {
                return this.ΞUserRef;
            }
            set {
                this.ΞUserRef = value;
            }
        }
        
        public static Ragtime.Metadata.Field UserRefMetadata { get {
                    return ((Ragtime.Metadata.Field)(Metadata.Fields.Get("UserRef")));
                } }
        
        private Ragtime.Security.User ΞUser;
        
        [LinqToDB.Mapping.AssociationAttribute(ThisKey = "UserRef", OtherKey = "Ref", CanBeNull = true)]
        public Ragtime.Security.User User {
            get {
                return CodeHelper.GetCached(UserRef, ref ΞUser);
            }
            set {
                CodeHelper.SetCached(ref ΞUser, value, a => this.UserRef = a);
            }
        }
        
        public string UserPresentation { get {
                    return ((string)(Ragtime.Presentation.Service.Get(System.Guid.Parse("59326d0b-1eb1-4c24-944c-cd24c2206de4"), UserRef)));
                } }
        
        private System.DateTimeOffset ΞStartDate;
        
        /// <summary>
        /// Начата в
        /// </summary>
        [Ragtime.Data.ColumnDeclarationAttribute(Name="StartDate", DataType = LinqToDB.DataType.DateTimeOffset)]
        [LinqToDB.Mapping.ColumnAttribute("StartDate", CanBeNull = false, DataType = LinqToDB.DataType.DateTimeOffset)]
        public System.DateTimeOffset StartDate {
            get {
                return this.ΞStartDate;
            }
            set {
                this.ΞStartDate = value;
            }
        }
        
        public static Ragtime.Metadata.Field StartDateMetadata { get {
                    return ((Ragtime.Metadata.Field)(Metadata.Fields.Get("StartDate")));
                } }
        
        private string ΞTarget;
        
        /// <summary>
        /// Объект
        /// </summary>
        [Ragtime.Data.ColumnDeclarationAttribute(Name="Target", DataType = LinqToDB.DataType.NVarChar, Null = true, Length = 30)]
        [LinqToDB.Mapping.ColumnAttribute("Target", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
        public string Target {
            get {
                return this.ΞTarget;
            }
            set {
                this.ΞTarget = value;
            }
        }
        
        public static Ragtime.Metadata.Field TargetMetadata { get {
                    return ((Ragtime.Metadata.Field)(Metadata.Fields.Get("Target")));
                } }
        
        private string ΞAppInstanceId;
        
        /// <summary>
        /// Приложение
        /// </summary>
        [Ragtime.Data.ColumnDeclarationAttribute(Name="AppInstanceId", DataType = LinqToDB.DataType.NVarChar, Null = true, Length = 30)]
        [LinqToDB.Mapping.ColumnAttribute("AppInstanceId", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
        public string AppInstanceId {
            get {
                return this.ΞAppInstanceId;
            }
            set {
                this.ΞAppInstanceId = value;
            }
        }
        
        public static Ragtime.Metadata.Field AppInstanceIdMetadata { get {
                    return ((Ragtime.Metadata.Field)(Metadata.Fields.Get("AppInstanceId")));
                } }
        
        [GeneratedCode("Ragtime", "0")]
        public class RuleSet : Ragtime.ViewModel.IRuleSet
        {
            
            public Ragtime.ViewModel.FieldState Id = new Ragtime.ViewModel.FieldState {
                    ReadOnly = false,
                    Hidden = true,
                    Required = false,
                    Recommended = false,
                    Disabled = false};
            
            public Ragtime.ViewModel.FieldState Key = new Ragtime.ViewModel.FieldState {
                    ReadOnly = false,
                    Hidden = true,
                    Required = false,
                    Recommended = false,
                    Disabled = false};
            
            public Ragtime.ViewModel.FieldState Status = new Ragtime.ViewModel.FieldState {
                    ReadOnly = false,
                    Hidden = true,
                    Required = false,
                    Recommended = false,
                    Disabled = false};
            
            public Ragtime.ViewModel.FieldState User = new Ragtime.ViewModel.FieldState {
                    ReadOnly = false,
                    Hidden = false,
                    Required = false,
                    Recommended = false,
                    Disabled = false};
            
            public Ragtime.ViewModel.FieldState StartDate = new Ragtime.ViewModel.FieldState {
                    ReadOnly = false,
                    Hidden = false,
                    Required = false,
                    Recommended = false,
                    Disabled = false};
            
            public Ragtime.ViewModel.FieldState Target = new Ragtime.ViewModel.FieldState {
                    ReadOnly = false,
                    Hidden = false,
                    Required = false,
                    Recommended = false,
                    Disabled = false};
            
            [JsonIgnore()]
            public Ragtime.ViewModel.FieldState AppInstanceId = new Ragtime.ViewModel.FieldState {
                    ReadOnly = false,
                    Hidden = false,
                    Required = false,
                    Recommended = false,
                    Disabled = false};

            
            public void ForEach(Action<FieldState> action) {
                if(action == null) return ;
                action(this.Id);
                action(this.Key);
                action(this.Status);
                action(this.User);
                action(this.StartDate);
                action(this.Target);
            }

            public void ReadOnly() {
                ForEach(a => a.ReadOnly = true);
            }
            
            public void TurnRecommendedIntoRequired()
            {
                ForEach(a => { if ((bool?)a.Recommended == true) a.Required = true; });
            }
        }
        public Lock() {
        }
    }
    
    [GeneratedCode("Ragtime", "0")]
    public static class StatusMetadata {
        /// <summary>
        /// Из Ragtime.Metadata.Cataloque
        /// </summary>
        public static Ragtime.Metadata.Enum Get() {
            return Cataloque.GetItem<Ragtime.Metadata.Enum>(Guid.Parse("bba328ee-4584-4a03-951a-41a6fcbe28ca"), true);
        }
        
        public static Ragtime.Metadata.EnumMember GetMember(int value) {
            return Ragtime.EditLock.StatusMetadata.Get().Members.Get(((int)(value)));
        }
        
        public static Ragtime.Metadata.EnumMember GetMember(Ragtime.EditLock.Status value) {
            return Ragtime.EditLock.StatusMetadata.Get().Members.Get(((int)(value)));
        }
    }
}
