using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json.Linq;
using Ragtime.Data;
using Ragtime.ImportExport;
using Ragtime.Metadata;
using Ragtime.RefObject;
using Ragtime.Runtime;
using Ragtime.Security;
using Ragtime.TableViewer;
using LinqToDB;
using Microsoft.Extensions.Caching.Memory;

namespace Ragtime.Doc.Dynamic
{
	[LinqToDB.Mapping.Table(Name = "Ragtime_Doc_Book", IsColumnAttributeRequired = true)]
	[Ragtime.Metadata.MetadataItem(typeof(Book), "e08617fd-9902-40bb-a609-dc2e9655797e", "")]
	[Ragtime.Metadata.MetadataLocation("Ragtime.Doc.Dynamic", "Ragtime.Doc.Dynamic.Book", "Ragtime.Doc.Dynamic.Book", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\Doc\\Ragtime.Doc.Dynamic\\Src\\Book.metadata")]
	[System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
	[Ragtime.Metadata.Metadata("H4sIAAAAAAAACn1RXUrDQBi8yvK9J02LaRtIUtBWCIhKf57LZvOlrCbZsNmI9c1r+OAZCioURHuF9SRewTSmWhR9nRlmhpn35407uE4TcoWy4CLzoG1aQDBjIuLZwoNSxUYfBr47xvgsvECmSBB5gFa/2+7FkeE4Vsc4sMLQoF3LMSLWQadr2z2nh0BOaYpFThl6MKYLxVM0h4KZw2VGU84+eQ8OhbgE350oIekCG7DRzyv9vBaQlu/OODmiuap76jv9otf6Qa9gB54npaTJHrUGErCtOKYkpka48znmmERNUBABmXFz3/dVPwKZLvOKLZSsZgDSlDMn/KZC7WqicZlgYQbxKM3V0oORlEL+Mh9iwSSvnX+k3OuNXr/d6lVd9en/vI5tfwdOhTgR22umsswYVdXOf3Zpfb3mfwBJsNdt6gEAAA==", true)]
	public partial class Book : Ragtime.RefObject.IRefObject, Ragtime.RefObject.IReferencable, Ragtime.Security.IAny, Ragtime.RefObject.IHasFulltextLookup, Ragtime.ImportExport.IExportable, Ragtime.ImportExport.IImportable
	{
		private static readonly IMemoryCache _Cache = new Microsoft.Extensions.Caching.Memory.MemoryCache(new MemoryCacheOptions());
		public static string GetBookId(Guid bookRef)
		{
			return _Cache.GetOrCreate(
				GetBookIdKey(bookRef),
				e =>
				{
					using (Ragtime.Data.Database.UseMarsClone())
					{
						var result = Table()
							.Where(_ => _.Ref == bookRef)
							.Select(_ => _.Id).FirstOrDefault();
						e.Value = result;
						e.SlidingExpiration = result == null ?
							TimeSpan.FromMilliseconds(1) :
							TimeSpan.FromMinutes(30);
						return result;
					}
				});
		}
		[Ragtime.Runtime.InitAttribute]
		private static void Initialize()
		{
			AfterDelete += (@ref, getOld) =>
			{
				AppCommand.Changed();
			};
		}
		private static string GetBookIdKey(Guid bookRef)
		{
			return String.Format("BookId({0})", bookRef);
		}
		private static void ClearCache(Guid bookRef)
		{
			var bookId = GetBookId(bookRef);
			if (bookId != null)
				_Cache.Remove(GetBookIdKey(bookRef));
		}
		public static Ragtime.Metadata.RefObject Metadata { get => Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.RefObject>(typeof(Book), true); }
		public Ragtime.Metadata.RefObject GetMetadata() => Metadata;
		private Guid ΞRef;
		[LinqToDB.Mapping.Column(CanBeNull = false, IsPrimaryKey = true, PrimaryKeyOrder = 0, DataType = DataType.Guid, Name = "Ref")]
		[Ragtime.Data.ColumnDeclaration(DataType = DataType.Guid, Name = "Ref")]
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
		public static Ragtime.Metadata.Field RefMetadata { get => Metadata.Fields.Get("Ref"); }
		private Guid ΞFamilyRef;
		[LinqToDB.Mapping.Column(CanBeNull = false, DataType = DataType.Guid, Name = "FamilyRef")]
		[Ragtime.Data.ColumnDeclaration(DataType = DataType.Guid, Name = "FamilyRef")]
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
		public static Ragtime.Metadata.Field FamilyRefMetadata { get => Metadata.Fields.Get("FamilyRef"); }
		private String ΞPresentation;
		[LinqToDB.Mapping.Column(CanBeNull = true, DataType = DataType.NVarChar, Name = "Presentation")]
		[Ragtime.Data.ColumnDeclaration(DataType = DataType.NVarChar, Name = "Presentation", Length = 255, Null = true)]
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
		public static Ragtime.Metadata.Field PresentationMetadata { get => Metadata.Fields.Get("Presentation"); }
		private bool ΞHidden;
		[LinqToDB.Mapping.Column(CanBeNull = false, DataType = DataType.Boolean, Name = "Hidden")]
		[Ragtime.Data.ColumnDeclaration(DataType = DataType.Boolean, Name = "Hidden")]
		public bool Hidden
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
		public static Ragtime.Metadata.Field HiddenMetadata { get => Metadata.Fields.Get("Hidden"); }
		private System.Collections.Generic.List<Ragtime.Log> ΞLog;
		public System.Collections.Generic.List<Ragtime.Log> Log
		{
			get
			{
				if (GetHasValue(0)) return ΞLog;
				else
				{
					SetHasValue(0, true);
					return ΞLog;
				}
			}
			set
			{
				ΞLog = value;
				SetHasValue(0, true);
			}
		}
		public static Ragtime.Metadata.Field LogMetadata { get => Metadata.Fields.Get("Log"); }
		private System.Collections.Generic.List<Ragtime.RefObject.IRefObject> ΞSlaves;
		public System.Collections.Generic.List<Ragtime.RefObject.IRefObject> Slaves
		{
			get
			{
				if (GetHasValue(1)) return ΞSlaves;
				else
				{
					DoLoadSlaves(ref ΞSlaves);
					SetHasValue(1, true);
					return ΞSlaves;
				}
			}
			set
			{
				ΞSlaves = value;
				SetHasValue(1, true);
			}
		}
		private void DoLoadSlaves(ref System.Collections.Generic.List<Ragtime.RefObject.IRefObject> value)
		{
			value = Ragtime.RefObject.Slaves.CodeHelper.GetSlaves(Metadata.Id, this.Ref).ToList();
		}
		public static Ragtime.Metadata.Field SlavesMetadata { get => Metadata.Fields.Get("Slaves"); }
		private Guid ΞVer;
		[LinqToDB.Mapping.Column(CanBeNull = false, DataType = DataType.Guid, Name = "Ver")]
		[Ragtime.Data.ColumnDeclaration(DataType = DataType.Guid, Name = "Ver")]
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
		public static Ragtime.Metadata.Field VerMetadata { get => Metadata.Fields.Get("Ver"); }
		private bool ΞKilled;
		[LinqToDB.Mapping.Column(CanBeNull = false, DataType = DataType.Boolean, Name = "Killed")]
		[Ragtime.Data.ColumnDeclaration(DataType = DataType.Boolean, Name = "Killed")]
		public bool Killed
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
		public static Ragtime.Metadata.Field KilledMetadata { get => Metadata.Fields.Get("Killed"); }
		private Guid ΞLabelThumbprint;
		[LinqToDB.Mapping.Column(CanBeNull = false, DataType = DataType.Guid, Name = "LabelThumbprint")]
		[Ragtime.Data.ColumnDeclaration(DataType = DataType.Guid, Name = "LabelThumbprint")]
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
		public static Ragtime.Metadata.Field LabelThumbprintMetadata { get => Metadata.Fields.Get("LabelThumbprint"); }
		private String ΞLookupText;
		[LinqToDB.Mapping.Column(CanBeNull = true, DataType = DataType.NVarChar, Name = "LookupText")]
		[Ragtime.Data.ColumnDeclaration(DataType = DataType.NVarChar, Name = "LookupText", Length = 1000, Null = true)]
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
		public static Ragtime.Metadata.Field LookupTextMetadata { get => Metadata.Fields.Get("LookupText"); }
		private String ΞId;
		[LinqToDB.Mapping.Column(CanBeNull = true, DataType = DataType.NVarChar, Name = "Id")]
		[Ragtime.Data.ColumnDeclaration(DataType = DataType.NVarChar, Name = "Id", Length = 50, Null = true)]
		public String Id
		{
			get
			{
				return ΞId;
			}
			set
			{
				ΞId = value;
			}
		}
		public static Ragtime.Metadata.Field IdMetadata { get => Metadata.Fields.Get("Id"); }
		private String ΞDescription;
		[LinqToDB.Mapping.Column(CanBeNull = true, DataType = DataType.NVarChar, Name = "Description")]
		[Ragtime.Data.ColumnDeclaration(DataType = DataType.NVarChar, Name = "Description", Length = 255, Null = true)]
		public String Description
		{
			get
			{
				return ΞDescription;
			}
			set
			{
				ΞDescription = value;
			}
		}
		public static Ragtime.Metadata.Field DescriptionMetadata { get => Metadata.Fields.Get("Description"); }
		private System.Collections.Specialized.BitVector32 ΞHasValue = new System.Collections.Specialized.BitVector32();
		private bool GetHasValue(int flag)
		{
			return ΞHasValue[1 << flag];
		}
		private void SetHasValue(int flag, bool value = true)
		{
			ΞHasValue[1 << flag] = value;
		}
	}
	public partial class Book
	{
		public static Ragtime.Event<Ragtime.EntityEventHandler<Book>> BeforeMakeNew = new Ragtime.Event<Ragtime.EntityEventHandler<Book>>();
		public static Ragtime.Event<Ragtime.RefObject.NewEventHandler<Guid, Book>> OnMakeNew = new Ragtime.Event<Ragtime.RefObject.NewEventHandler<Guid, Book>>();
		public static Ragtime.Event<Ragtime.EntityEventHandler<Book>> OnComplete = new Ragtime.Event<Ragtime.EntityEventHandler<Book>>();
		public static Ragtime.Event<Ragtime.Calculation.CalculationEventHandler<Book>> OnCalculate = new Ragtime.Event<Ragtime.Calculation.CalculationEventHandler<Book>>();
		public static Ragtime.Event<Ragtime.RefObject.ValidateEventHandler<Book>> OnValidate = new Ragtime.Event<Ragtime.RefObject.ValidateEventHandler<Book>>();
		public static Ragtime.Event<Ragtime.EntityEventHandler<Book>> OnApplyRules = new Ragtime.Event<Ragtime.EntityEventHandler<Book>>();
		public static Ragtime.Event<Ragtime.EntityEventHandler<Book>> BeforeStore = new Ragtime.Event<Ragtime.EntityEventHandler<Book>>();
		public static Ragtime.Event<Ragtime.EntityEventHandler<Book>> AfterStore = new Ragtime.Event<Ragtime.EntityEventHandler<Book>>();
		public static Ragtime.Event<Ragtime.RefObject.DeleteEventHandler<Guid, Book>> BeforeDelete = new Ragtime.Event<Ragtime.RefObject.DeleteEventHandler<Guid, Book>>();
		public static Ragtime.Event<Ragtime.RefObject.DeleteEventHandler<Guid, Book>> AfterDelete = new Ragtime.Event<Ragtime.RefObject.DeleteEventHandler<Guid, Book>>();
		public static Ragtime.Event<Ragtime.EntityEventHandler<Book>> BeforeKill = new Ragtime.Event<Ragtime.EntityEventHandler<Book>>();
		public static Ragtime.Event<Ragtime.EntityEventHandler<Book>> AfterKill = new Ragtime.Event<Ragtime.EntityEventHandler<Book>>();
		public static Ragtime.Event<Ragtime.EntityEventHandler<Book>> BeforeRevive = new Ragtime.Event<Ragtime.EntityEventHandler<Book>>();
		public static Ragtime.Event<Ragtime.EntityEventHandler<Book>> AfterRevive = new Ragtime.Event<Ragtime.EntityEventHandler<Book>>();
		public static Ragtime.Event<Ragtime.RefObject.StoreSlaveEventHandler<Guid>> AfterStoreSlave = new Ragtime.Event<Ragtime.RefObject.StoreSlaveEventHandler<Guid>>();
		public Book() { }
		public static ITable<Book> Table() => Database.GetTable<Book>();
		public static ITable<T> Table<T>() where T : Book => Database.GetTable<T>();
		public static ITable<Book> Table(bool withCalculatedFields) => Database.GetTable<Book>();
	}
	// Parameters
	public partial class Book : Ragtime.RefObject.IRefObject
	{
		[Ragtime.Metadata.Metadata(typeof(Book), "Parameters", true)]
		public class Parameters : Ragtime.Data.Parameters
		{
			public static Ragtime.Metadata.Parameter.Collection Metadata { get => Book.Metadata.Parameters; }
			public Boolean WithKilled { get; set; }
			public static Ragtime.Metadata.Parameter WithKilledMetadata { get => Metadata.Get("WithKilled"); }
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
	}
	// Entity methods
	public partial class Book
	{
		[Ragtime.DataService.Service("Ragtime.Doc.Dynamic.Book")]
		internal class ΞDataServiceΞ
		{
			[Ragtime.DataService.Method]
			public static void Querye08617fd990240bba609dc2e9655797e(Ragtime.DataService.Call call)
			{
				Book[] result = PermittedRecords().Where(call.TryGetParam<DynamicFilter<Book>>("filter")).ToArray();
				call.SetResult(result, new Serialization.SerializerSettings(false, true, Serialization.SerializationDepth.Object, false, false, true, false, Newtonsoft.Json.TypeNameHandling.None, null, Newtonsoft.Json.NullValueHandling.Include, null));
			}
		}
		public void MakeNew()
		{
			BeforeMakeNew.Delegate?.Invoke(this);
			var sourceRef = Ref;
			Ref = Guid.Empty;
			FamilyRef = Guid.Empty;
			Killed = false;
			OnMakeNew.Delegate?.Invoke(this, sourceRef);
		}
		public static IQueryable<Book> Records(bool withKilled, bool withHidden)
		{
			IQueryable<Book> result = Table(true);
			if (!withKilled) result = result.Where(_ => !_.Killed);
			if (!withHidden) result = result.Where(_ => !_.Hidden);
			return result;
		}
		public static IQueryable<Book> Records() => Records(false, false);
		public static IQueryable<Book> Records(bool withKilled) => Records(withKilled, false);
		public void GeneratePresentation()
		{
			Presentation = null;
			GetPresentation();
			if (Presentation == null || Presentation == "") Presentation = Ref.ToString();
		}
		private void GetPresentation()
		{
			Presentation = Description;
		}
		public static string PresentationOf(Guid @ref, string defaultValue = "(неизвестно)") => Ragtime.Presentation.Service.Get(Ragtime.Doc.Dynamic.Book.Metadata.Id, @ref) ?? defaultValue;
		[Ragtime.Runtime.InitAttribute]
		private static void ΞPresentationInitΞ()
		{
			var typeId = Guid.Parse("e08617fd-9902-40bb-a609-dc2e9655797e");
			OnMakeNew.Add((e, sourceRef) => e.Presentation = null, "Presentation", new[] { "Numerator" });
			OnComplete.Add(e => e.GeneratePresentation(), "Presentation", new[] { "Numerator" });
			Ragtime.Presentation.Service.RegisterProvider(typeId, Ragtime.RefObject.Presentation.Provider);
			AfterStore.Add(e => Ragtime.RefObject.Record.Update(e), "Presentation", new[] { "Numerator" });
			AfterDelete.Add((@ref, getOld) => Ragtime.RefObject.Record.Update(typeId, @ref), "Presentation", new[] { "Numerator" });
		}
		public static Book Get(Guid @ref, bool withTableParts = false)
		{
			var entity = TryGet(@ref, withTableParts);
			OperationError.ThrowIf(entity == null, "C549B6378222.Book", $"Book не найден.Ref={@ref}");
			return entity;
		}
		public static Book TryGet(Guid @ref, bool withTableParts = false)
		{
			Book entity = Records(true, true).Where(_ => _.Ref == @ref).FirstOrDefault();
			if (entity != null && withTableParts) entity.LoadTableParts();
			return entity;
		}
		public void Write()
		{
			using (var scope = Ragtime.Data.Database.Current.EnterTransaction(System.Data.IsolationLevel.Unspecified))
			{
				Complete();
				Calculate(null);
				Validate();
				Store();
				scope.Commit();
			}
		}
		public static void Write(IEnumerable<Book> records)
		{
			using (var scope = Ragtime.Data.Database.Current.EnterTransaction(System.Data.IsolationLevel.Unspecified))
			{
				foreach (Book entity in records)
				{
					entity.Complete();
					entity.Calculate(null);
					entity.Validate();
				}
				Store(records);
				scope.Commit();
			}
		}
		public void Complete()
		{
			Ver = Guid.NewGuid();
			OnComplete.Delegate?.Invoke(this);
			ApplyRules();
			if (FamilyRef.IsNullOrEmpty()) FamilyRef = Ref;
		}
		public IEnumerable<string> Calculate(IEnumerable<string> sources = null)
		{
			var result = new HashSet<string>();
			Action<IEnumerable<string>> collect = value =>
			{
				foreach (var f in value)
				{
					result.Add(f);
				}
			};
			OnCalculate.Delegate?.Invoke(this, sources, collect);
			return result;
		}
		public void Validate()
		{
			Book old = null;
			Func<Book> getOld = () =>
			{
				if (old == null && Ref != Guid.Empty)
				{
					using (Ragtime.Data.Database.UseMarsClone())
					{
						old = TryGet(Ref);
					}
				}
				return old;
			};
			EntityDiff diff = null;
			Func<EntityDiff> getDiff = () =>
			{
				if (diff == null)
					diff = new Diff().Get(getOld.Invoke(), this);
				return diff;
			};
			var ruleSet = GetRuleSet(this);
			var location =
				"Документ" +
				(Presentation == null ? "" : ".\n(" + Presentation + ")");
			if (ruleSet.Ref.Required == true && this.Ref.IsNullOrEmpty()) ApplicationError.ThrowIf(this.Ref.IsNullOrEmpty(), () => "Поле 'Ссылка': значение не указано. Расположение: " + location);
			if (ruleSet.FamilyRef.Required == true && this.FamilyRef.IsNullOrEmpty()) ApplicationError.ThrowIf(this.FamilyRef.IsNullOrEmpty(), () => "Поле 'FamilyRef': значение не указано. Расположение: " + location);
			if (ruleSet.Presentation.Required == true && (this.Presentation?.Trim() ?? "") == "") ApplicationError.ThrowIf((this.Presentation?.Trim() ?? "") == "", () => "Поле 'Заголовок': значение не указано. Расположение: " + location);
			if (ruleSet.Hidden.Required == true && this.Hidden.IsNullOrEmpty()) ApplicationError.ThrowIf(this.Hidden.IsNullOrEmpty(), () => "Поле 'Признак скрытой записи': значение не указано. Расположение: " + location);
			if (ruleSet.Ver.Required == true && this.Ver.IsNullOrEmpty()) ApplicationError.ThrowIf(this.Ver.IsNullOrEmpty(), () => "Поле 'Ver': значение не указано. Расположение: " + location);
			if (ruleSet.Killed.Required == true && this.Killed.IsNullOrEmpty()) ApplicationError.ThrowIf(this.Killed.IsNullOrEmpty(), () => "Поле 'Удалено': значение не указано. Расположение: " + location);
			if (ruleSet.LabelThumbprint.Required == true && this.LabelThumbprint.IsNullOrEmpty()) ApplicationError.ThrowIf(this.LabelThumbprint.IsNullOrEmpty(), () => "Поле 'Отпечаток ярлыка безопасности': значение не указано. Расположение: " + location);
			if (ruleSet.LookupText.Required == true && (this.LookupText?.Trim() ?? "") == "") ApplicationError.ThrowIf((this.LookupText?.Trim() ?? "") == "", () => "Поле 'LookupText': значение не указано. Расположение: " + location);
			if (ruleSet.Id.Required == true && (this.Id?.Trim() ?? "") == "") ApplicationError.ThrowIf((this.Id?.Trim() ?? "") == "", () => "Поле 'Код': значение не указано. Расположение: " + location);
			if (ruleSet.Description.Required == true && (this.Description?.Trim() ?? "") == "") ApplicationError.ThrowIf((this.Description?.Trim() ?? "") == "", () => "Поле 'Описание': значение не указано. Расположение: " + location);
			OnValidate.Delegate?.Invoke(this, getOld, getDiff);
		}
		public void ApplyRules()
		{
			if (Ref.IsNullOrEmpty()) Ref = Ragtime.DbId.New();
			if (Presentation != null && Presentation.Length > 255) Presentation = Presentation.Substring(0, 255);
			if (LookupText != null && LookupText.Length > 1000) LookupText = LookupText.Substring(0, 1000);
			if (Description != null && Description.Length > 255) Description = Description.Substring(0, 255);
			LabelThumbprint = Guard.CreateLabel(this);
			OnApplyRules.Delegate?.Invoke(this);
		}
		public void Store()
		{
			using (var scope = Ragtime.Data.Database.Current.EnterTransaction(System.Data.IsolationLevel.Unspecified))
			{
				ΞPreStore();
				BeforeStore.Delegate?.Invoke(this);
				Database.InsertOrReplace(this);
				WriteLog();
				AfterStore.Delegate?.Invoke(this);
				DoAfterStore();
				scope.Commit();
			}
			Ragtime.RefObject.Signal.Notify(Metadata.Id, this.FamilyRef, this.Ver);
		}
		private void DoAfterStore()
		{
			Page.EnsureRoot(this);
			ClearCache(this.Ref);
			AppCommand.Changed();
		}
		public static void Store(IEnumerable<Book> records)
		{
			using (var scope = Ragtime.Data.Database.Current.EnterTransaction(System.Data.IsolationLevel.Unspecified))
			{
				foreach (Book entity in records)
				{
					entity.ΞPreStore();
					BeforeStore.Delegate?.Invoke(entity);
				}
				Database.Merge(records, 0);
				WriteLog(records);
				foreach (Book entity in records)
				{
					AfterStore.Delegate?.Invoke(entity);
					entity.DoAfterStore();
				}
				scope.Commit();
			}
			foreach (var entity in records) Ragtime.RefObject.Signal.Notify(Metadata.Id, entity.FamilyRef, entity.Ver);
		}
		void ΞPreStore()
		{
			var location =
				"Документ" +
				(Presentation == null ? "" : ".\n(" + Presentation + ")");
			if (Presentation != null && Presentation.Length > 255) Presentation = Presentation.Substring(0, 255);
			if (LookupText != null && LookupText.Length > 1000) LookupText = LookupText.Substring(0, 1000);
			ApplicationError.ThrowIf(Id != null && Id.Length > 50, () => "Поле 'Код' слишком длинное. Расположение: " + location);
			if (Description != null && Description.Length > 255) Description = Description.Substring(0, 255);
		}
		public static void Delete(Guid @ref)
		{
			Book old;
			using (Ragtime.Data.Database.UseMarsClone())
			{
				old = TryGet(@ref);
			}
			Delete(@ref, () => old);
		}
		private static void Delete(Guid @ref, Func<Book> getOld)
		{
			using (var scope = Ragtime.Data.Database.Current.EnterTransaction(System.Data.IsolationLevel.Unspecified))
			{
				BeforeDelete.Delegate?.Invoke(@ref, getOld);
				_Delete(@ref);
				AfterDelete.Delegate?.Invoke(@ref, getOld);
				scope.Commit();
			}
		}
		private static void _Delete(Guid @ref)
		{
			Table().Where(_ => _.Ref == @ref).Delete();
		}
		void IRefObject._Delete() => _Delete(this.Ref);
		public void Delete() => Delete(this.Ref, () => this);
		public void Kill()
		{
			using (var scope = Ragtime.Data.Database.Current.EnterTransaction(System.Data.IsolationLevel.Unspecified))
			{
				BeforeKill.Delegate?.Invoke(this);
				Killed = true;
				Store();
				AfterKill.Delegate?.Invoke(this);
				scope.Commit();
			}
		}
		public void Revive()
		{
			OperationError.ThrowIf(!Killed, "407823092DCC", "Запись не помечена как удаленная");
			using (var scope = Ragtime.Data.Database.Current.EnterTransaction(System.Data.IsolationLevel.Unspecified))
			{
				BeforeRevive.Delegate?.Invoke(this);
				Killed = false;
				Write();
				AfterRevive.Delegate?.Invoke(this);
				scope.Commit();
			}
		}
		public void Present() { }
		public void WriteLog() => Ragtime.RefObject.Log.CodeHelper.WriteLog(this);
		public static void WriteLog(IEnumerable<Book> records) => Ragtime.RefObject.Log.CodeHelper.WriteLog(records, Metadata);
		public void AddLog(Ragtime.Log logRecord) => Ragtime.RefObject.Log.CodeHelper.AddLog(this, logRecord);
		public Ragtime.Log AddLog(Action<Ragtime.Log> init) => Ragtime.RefObject.Log.CodeHelper.AddLog(this, init);
		public Ragtime.Log[] GetLog(string op = null) => Ragtime.RefObject.Log.CodeHelper.GetLog(this, op);
		Guid Ragtime.RefObject.IReferencable.TypeId
		{
			get => GetMetadata().Id;
		}
		public IEnumerable<object> GetTablePart(string name)
		{
			switch (name)
			{
				default:
					throw new OperationError("18E98E730B62", "Табличная часть не найдена: " + name);
			}
		}
		public void RemoveEmptyLinesFromTableParts() { }
		public void LoadTableParts()
		{
		}
		public void LinkTableParts(bool finalize)
		{
		}
	}
	// Metadata API
	public partial class Book
	{
		Ragtime.Metadata.IMetadataObject Ragtime.ImportExport.IExportable.Metadata
		{
			get => Metadata;
		}
		string Ragtime.ImportExport.IExportable.GetKey() => $"{Metadata.FullName}[{Ref}]";
		string Ragtime.ImportExport.IExportable.Title
		{
			get => $"{Metadata.Ui.Caption} - {Presentation}";
		}
		void Ragtime.ImportExport.IExportable.Validate() => Ragtime.RefObject.ImportExport.CodeHelper.ExportValidate(this);
		IEnumerable<Ragtime.ImportExport.IExportable> Ragtime.ImportExport.IExportable.GetSlaves() => Slaves.Cast<Ragtime.ImportExport.IExportable>();
		string Ragtime.ImportExport.IImportable.GetKey() => $"{Metadata.FullName}[{Ref}]";
		string Ragtime.ImportExport.IImportable.Title
		{
			get => $"{Metadata.Ui.Caption} - {Presentation}";
		}
		bool Ragtime.ImportExport.IImportable.Prepare(JObject data) => Ragtime.RefObject.ImportExport.CodeHelper.ImportPrepare(this, data);
		void Ragtime.ImportExport.IImportable.Write() => Write();
		void Ragtime.ImportExport.IImportable.Delete(JObject data) => Ragtime.RefObject.ImportExport.CodeHelper.ImportDelete(this, data);
	}
	// Internal API
	public partial class Book : Ragtime.ImportExport.IExportable, Ragtime.ImportExport.IImportable
	{
		[Ragtime.Runtime.InitAttribute]
		private static void ΞApiInitΞ()
		{
			Ref<Book>.Initialize();
			Array<Ref<Book>>.Initialize();
			OnDeserialized += e =>
			{
				e.LinkTableParts(true);
			};
		}
		[OnDeserialized]
		void ΞOnDeserializedΞ(StreamingContext context)
		{
			OnDeserialized?.Invoke(this);
		}
	}
	// Security
	public partial class Book
	{
		public static UnsecuredGuard Guard { get => new UnsecuredGuard(); }
		IGuard Ragtime.RefObject.IRefObject.Guard
		{
			get => Guard;
		}
		public static IQueryable<Book> PermittedRecords(bool withKilled) => Guard.Permitted(Records(withKilled), record => record.LabelThumbprint);
		public static IQueryable<Book> PermittedRecords() => PermittedRecords(false);
		bool Ragtime.RefObject.IRefObject.IsFolder
		{
			get => false;
			set { }
		}
	}
	// Text
	public partial class Book
	{
		public static Ragtime.EntityEventHandler<Book> OnDeserialized;
		public void GenerateLookupText()
		{
			var lookup = new FullTextBuilder();
			lookup.Add(this.Presentation);
			LookupText = lookup.Build();
		}
		[Ragtime.Runtime.InitAttribute]
		public static void ΞFullTextLookupInitΞ()
		{
			OnMakeNew.Add((e, sourceRef) => e.LookupText = null, "FullText", new[] { "Presentation" });
			OnComplete.Add(e =>
			{
				e.GenerateLookupText();
			}, "FullText", new[] { "Presentation" });
		}
	}
	// Traits
	public partial class Book
	{
		private Ragtime.RefObject.Traits ΞTraits;
		public T GetTrait<T>(bool create = false) where T : ITrait => ΞTraits.Get<T>(this, create, false);
		public System.Collections.Generic.IEnumerable<Ragtime.RefObject.ITrait> GetTraits() => ΞTraits.GetActive(this);
		public void SetTrait<T>(T value) where T : ITrait => ΞTraits.Set(this, value);
		public void RemoveTrait<T>() => ΞTraits.Remove<T>();
		ref Ragtime.RefObject.Traits Ragtime.RefObject.IRefObject.Traits => ref ΞTraits;
		public static void OnQueryTrait<T>(Func<Book, T> handler)
			where T : ITrait => Ragtime.RefObject.Traits.SetQueryTraitHandle(
				typeof(Book),
				typeof(T),
				a => handler(a as Book));
		[Ragtime.Runtime.InitAttribute]
		public static void ΞTraitsInitΞ()
		{
			var type = typeof(Book);
			if (!Ragtime.RefObject.Trait.Exists(type)) return;
			BeforeMakeNew += _ => _.ΞTraits.GetAll(_, true);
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
	}
	// Slaves
	public partial class Book
	{
		public static System.Collections.Generic.IEnumerable<Ragtime.RefObject.IRefObject> GetSlaves(
			System.Guid masterTypeId,
			System.Guid masterRef)
		{
			return null; // no slaves
		}
		public static System.Guid[] GetSlaveRefs(
			System.Guid masterTypeId,
			System.Guid masterRef)
		{
			return null; // no slaves
		}
		public static Ragtime.TypedRef GetMaster(System.Guid @ref)
		{
			return new Ragtime.TypedRef();
		}
		[Ragtime.Runtime.InitAttribute]
		private static void ΞSlavesInitΞ()
		{
			AfterStore.Add(e =>
			{
				if (e.GetHasValue(1)) Ragtime.RefObject.Slaves.CodeHelper.StoreSlaves(e.Slaves, e.Ref);
			});
			AfterDelete.Add((@ref, getOld) =>
			{
				Ragtime.RefObject.Slaves.CodeHelper.DeleteSlaves<Book>(Metadata.Id, @ref);
			});
			AfterKill.Add(e =>
			{
				Ragtime.RefObject.Slaves.CodeHelper.KillSlaves<Book>(Metadata.Id, e.Ref);
				e.ΞSlaves = null;
				e.SetHasValue(1, false);
			});
			AfterRevive.Add(e =>
			{
				Ragtime.RefObject.Slaves.CodeHelper.ReviveSlaves<Book>(Metadata.Id, e.Ref);
				e.ΞSlaves = null;
				e.SetHasValue(1, false);
			});
			BeforeMakeNew.Add(e =>
			{
				e.Slaves = e.Slaves;
			});
			OnMakeNew.Add((e, sourceRef) =>
			{
				foreach (var slave in e.Slaves)
				{
					slave.MakeNew();
				}
			});
		}
	}
	// Rules
	public partial class Book
	{
		public static RuleSet GetRuleSet(object _entity)
		{
			var entity = _entity as Book;
			var ruleSet = new RuleSet();
			if (entity != null)
			{
				foreach (var trait in entity.ΞTraits.GetActive(entity)) ruleSet.Traits[trait.TypeId] = trait.GetRuleSet();
			}
			ruleSet.TurnRecommendedIntoRequired();
			if (entity?.Killed ?? false) ruleSet.ReadOnly();
			return ruleSet;
		}
		[System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
		public class RuleSet : Ragtime.ViewModel.IRuleSet
		{
			public Ragtime.ViewModel.FieldState Ref = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			public Ragtime.ViewModel.FieldState FamilyRef = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			public Ragtime.ViewModel.FieldState Presentation = new Ragtime.ViewModel.FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public Ragtime.ViewModel.FieldState Hidden = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			public Ragtime.ViewModel.FieldState Log = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			[Newtonsoft.Json.JsonIgnore]
			public Ragtime.ViewModel.FieldState Slaves = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			public Ragtime.ViewModel.FieldState Ver = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			public Ragtime.ViewModel.FieldState Killed = new Ragtime.ViewModel.FieldState { ReadOnly = true, Hidden = true, Required = false, Recommended = false, Disabled = false };
			[Newtonsoft.Json.JsonIgnore]
			public Ragtime.ViewModel.FieldState LabelThumbprint = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			[Newtonsoft.Json.JsonIgnore]
			public Ragtime.ViewModel.FieldState LookupText = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public Ragtime.ViewModel.FieldState Id = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = true, Recommended = true, Disabled = false };
			public Ragtime.ViewModel.FieldState Description = new Ragtime.ViewModel.FieldState { ReadOnly = false, Hidden = false, Required = true, Recommended = true, Disabled = false };
			public readonly Dictionary<Guid, Ragtime.ViewModel.IRuleSet> Traits = new Dictionary<Guid, Ragtime.ViewModel.IRuleSet>();
			public void ForEach(Action<Ragtime.ViewModel.FieldState> action)
			{
				if (action == null) return;
				action(Ref);
				action(FamilyRef);
				action(Presentation);
				action(Hidden);
				action(Log);
				action(Ver);
				action(Killed);
				action(Id);
				action(Description);
				foreach (var traitRules in Traits.Values) traitRules.ForEach(action);
			}
			public void ReadOnly() => ForEach(state => state.ReadOnly = true);
			public void TurnRecommendedIntoRequired() => ForEach(state =>
			{
				if (state.Recommended == true) state.Required = true;
			});
		}
	}
	// Diff
	public partial class Book
	{
		public class Diff
		{
			private Ragtime.EntityDiff.Builder _Result = new Ragtime.EntityDiff.Builder();
			public Ragtime.EntityDiff Get(Book left, Book right)
			{
				CompareBook(left, right);
				return _Result.Build();
			}
			private bool CompareBook(Book left, Book right)
			{
				var fields = Book.Metadata.Fields;
				var changed = false;
				changed |= _Result.Set(fields.GetGetter("Ref"), left.Ref != right.Ref);
				changed |= _Result.Set(fields.GetGetter("FamilyRef"), left.FamilyRef != right.FamilyRef);
				changed |= _Result.Set(fields.GetGetter("Presentation"), left.Presentation != right.Presentation);
				changed |= _Result.Set(fields.GetGetter("Hidden"), left.Hidden != right.Hidden);
				changed |= _Result.Set(fields.GetGetter("Ver"), left.Ver != right.Ver);
				changed |= _Result.Set(fields.GetGetter("Killed"), left.Killed != right.Killed);
				changed |= _Result.Set(fields.GetGetter("LabelThumbprint"), left.LabelThumbprint != right.LabelThumbprint);
				changed |= _Result.Set(fields.GetGetter("LookupText"), left.LookupText != right.LookupText);
				changed |= _Result.Set(fields.GetGetter("Id"), left.Id != right.Id);
				changed |= _Result.Set(fields.GetGetter("Description"), left.Description != right.Description);
				return changed;
			}
		}
	}
	// Querying
	public partial class Book
	{
		public static IQueryable<Book> ApplyParameters(IQueryable<Book> data, Book.Parameters parameters)
		{
			parameters.Complete();
			parameters.Validate();
			data = data.Where(parameters.GetFilter<Book>());
			if (!parameters.WithKilled) data = data.Where(_ => !_.Killed);
			return data;
		}
	}
	// End
}
