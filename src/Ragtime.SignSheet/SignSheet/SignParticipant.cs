using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using LinqToDB;
using LinqToDB.Mapping;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ragtime;
using Ragtime.Calculation;
using Ragtime.Data;
using Ragtime.DataService;
using Ragtime.ImportExport;
using Ragtime.Metadata;
using Ragtime.Presentation;
using Ragtime.RefObject;
using Ragtime.Runtime;
using Ragtime.Security;
using Ragtime.Serialization;
using Ragtime.TableViewer;
using Ragtime.ViewModel;
using Record = Ragtime.RefObject.Record;
using Trait = Ragtime.RefObject.Trait;


#pragma warning disable CS0108

namespace Ragtime.SignSheet
{
	[GeneratedCode("Ragtime", "0")]
	[Metadata.MetadataAttribute("H4sIAAAAAAAACo2U3W4SQRTHX2Uy1+VTNqXJLkSgjU2sNkC9bYbdgY5ZdsjsYKxXLU30QhO98MKYVE30AbARhfL1CrNP4it4BsrSLGAIyYQ9M/M7c/7zP/N3ODXzL5suekGFz7hn4VQ8iRH1bO4wr2HhtqzHsjifM8u0/rT2nNoSwXLPt3CZNCRr0vgRlcQhkuwsAkUuKEaHjoX3HhT20ulsNlYyMqVYxjAKsWzaKMaMrJF9WCjtFgupXYyekCb1W8SmS2aFNbzKGaUSoyrnrk/ls/B8O2mMKvYZbZJlDKMTFi+Slpx9qu/BG9UNLoOOGqu+usU5U+fIaeoxEZLZrEU8aSZmUbPE7Vx0C1I3SE2DCzUJXqsexC9VD8HwEwIXqgtzaqJ+wdjXM2pgJjTFrFC7LZg8RyXmk5pLQQMp2qBGAuYkF6RBZ+WGlZ6GlZ7eO9ls/QGjrnO3usgdgFTPW/DflwJuBiNICKV+1ucAQeZwEO4VLEklVwh6XE+4Vl31R93AqCvvRVlpw8Co3HapHz+s7zdb8tzC+0JwsZLiMfHl5jQ/IMEIEgxBsverB05umeSAif9l+aRGG+gRzhFzHJduBn0JOuAIffMd0GayDfKY+0wbcD3wI1zUUP0GkScaGryLIo1VYpm7FPoOpKH1KrewNouOLZjfNFOTtpLuxKfiPi1stjvTxvWCBfrrHA3OmGhvgAq9eaoIdGH0RdE1aNcF44O6hX192D8O3qoBCq6iTdbXdkDw1Qs6+UgTX0PGbkjoqfGqp7mk/ua2GMEPtgGgCz3bV4Oo4pnkOmPA61WC5yzKXbd1ebPTOLwGuoN0pdBDUMkjcBiFQsIHIBE+obl/O5z3g3cFAAA=", true)]
	[Ragtime.Metadata.MetadataLocationAttribute("Ragtime.SignSheet", "Ragtime.SignSheet.SignParticipant", "Ragtime.SignSheet.SignParticipant", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\Ragtime.SignSheet\\Src\\SignParticipant.metadata")]
	[Ragtime.Metadata.MetadataItemAttribute(typeof(SignParticipant), "93b92288-d54d-455b-825c-5858abd7cb17", "")]

	[Table(Name = "Ragtime_SignSheet_Participant", IsColumnAttributeRequired = true)]
	public class SignParticipant : IRefObject, RefObject.IReferencable, IAny, IHasFulltextLookup, IExportable, IImportable
	{
		[Metadata.MetadataAttribute(typeof(SignParticipant), "Parameters", true)]
		public class Parameters : Ragtime.Data.Parameters
		{
			public static Metadata.Parameter.Collection Metadata { get { return SignParticipant.Metadata.Parameters; } }
			public bool WithKilled {get; set; }
			public static Metadata.Parameter WithKilledMetadata { get { return Metadata.Get("WithKilled"); } }
			public Parameters() {}
			public override void Complete()
			{
				if (!HasValue("WithKilled")) WithKilled = false;
			}
			public override void Validate()
			{
				ValidateRequired(Metadata);
			}
			public TableFilter GetFilter<T>()
			{
				return base.GetFilter<T>(Metadata);
			}
		}

		#region Fields

		private Guid ΞRef;
		private Guid ΞFamilyRef;
		private string ΞPresentation;
		private bool ΞHidden;
		private List<Log> ΞLog;
		private List<IRefObject> ΞSlaves;
		private Guid ΞVer;
		private bool ΞKilled;
		private string ΞLookupText;
		private string ΞCode;
		private string ΞName;
		private string ΞLastName;
		private string ΞFirstName;
		private string ΞMiddleName;
		private string ΞPosition;
		private Guid ΞRoleRef;
		private SignRole ΞRole;
		private Guid ΞUserRef;
		private Ragtime.Security.User ΞUser;
		private bool ΞDisabled;
		private string ΞNotes;
		private string ΞMoreData;

		public static EntityEventHandler<SignParticipant> OnDeserialized;

		#endregion

		#region Metadata

		public static Ragtime.Metadata.RefObject Metadata => Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.RefObject>(typeof(SignParticipant), true);

		public Ragtime.Metadata.RefObject GetMetadata() => Metadata;

		#endregion

		#region Properties

		[LinqToDB.Mapping.Column("Ref", CanBeNull = false, DataType = LinqToDB.DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0)]
		[ColumnDeclaration(Name = "Ref", DataType = LinqToDB.DataType.Guid)]
		public Guid Ref
		{
			get { return ΞRef; }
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

		public static Field RefMetadata => Metadata.Fields.Get("Ref");

		[LinqToDB.Mapping.Column("FamilyRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
		[ColumnDeclaration(Name = "FamilyRef", DataType = LinqToDB.DataType.Guid)]
		public Guid FamilyRef
		{
			get { return ΞFamilyRef; }
			set { ΞFamilyRef = value; }
		}

		public static Field FamilyRefMetadata => Metadata.Fields.Get("FamilyRef");

		[LinqToDB.Mapping.Column("Presentation", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[ColumnDeclaration(Name = "Presentation", DataType = LinqToDB.DataType.NVarChar, Length = 255, Null = true)]
		public string Presentation
		{
			get { return ΞPresentation; }
			set { ΞPresentation = value; }
		}

		public static Field PresentationMetadata => Metadata.Fields.Get("Presentation");

		[LinqToDB.Mapping.Column("Hidden", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
		[ColumnDeclaration(Name = "Hidden", DataType = LinqToDB.DataType.Boolean)]
		public bool Hidden
		{
			get { return ΞHidden; }
			set { ΞHidden = value; }
		}

		public static Field HiddenMetadata => Metadata.Fields.Get("Hidden");

		public List<Log> Log
		{
			get
			{
				if (!GetHasValue(0)) SetHasValue(0, true);
				return ΞLog;
			}
			set
			{
				ΞLog = value;
				SetHasValue(0, true);
			}
		}

		public static Field LogMetadata => Metadata.Fields.Get("Log");

		public List<IRefObject> Slaves
		{
			get
			{
				if (!GetHasValue(1))
				{
					DoLoadSlaves(ref ΞSlaves);
					SetHasValue(1, true);
				}
				return ΞSlaves;
			}
			set
			{
				ΞSlaves = value;
				SetHasValue(1, true);
			}
		}

		private void DoLoadSlaves(ref List<IRefObject> value)
		{
			value = Ragtime.RefObject.Slaves.CodeHelper.GetSlaves(Metadata.Id, this.Ref).ToList();
		}

		public static Field SlavesMetadata => Metadata.Fields.Get("Slaves");

		[LinqToDB.Mapping.Column("Ver", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
		[ColumnDeclaration(Name = "Ver", DataType = LinqToDB.DataType.Guid)]
		public Guid Ver
		{
			get { return ΞVer; }
			set { ΞVer = value; }
		}

		public static Field VerMetadata => Metadata.Fields.Get("Ver");

		[LinqToDB.Mapping.Column("Killed", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
		[ColumnDeclaration(Name = "Killed", DataType = LinqToDB.DataType.Boolean)]
		public bool Killed
		{
			get { return ΞKilled; }
			set { ΞKilled = value; }
		}

		public static Field KilledMetadata => Metadata.Fields.Get("Killed");

		[LinqToDB.Mapping.Column("LookupText", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[ColumnDeclaration(Name = "LookupText", DataType = LinqToDB.DataType.NVarChar, Length = 1000, Null = true)]
		public string LookupText
		{
			get { return ΞLookupText; }
			set { ΞLookupText = value; }
		}

		public static Field LookupTextMetadata => Metadata.Fields.Get("LookupText");

		[LinqToDB.Mapping.Column("Code", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[ColumnDeclaration(Name = "Code", DataType = LinqToDB.DataType.NVarChar, Length = 10, Null = true)]
		public string Code
		{
			get { return ΞCode; }
			set { ΞCode = value; }
		}

		public static Field CodeMetadata => Metadata.Fields.Get("Code");

		[LinqToDB.Mapping.Column("Name", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[ColumnDeclaration(Name = "Name", DataType = LinqToDB.DataType.NVarChar, Length = 255, Null = true)]
		public string Name
		{
			get { return ΞName; }
			set { ΞName = value; }
		}

		public static Field NameMetadata => Metadata.Fields.Get("Name");

		[LinqToDB.Mapping.Column("LastName", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[ColumnDeclaration(Name = "LastName", DataType = LinqToDB.DataType.NVarChar, Length = 100, Null = true)]
		public string LastName
		{
			get { return ΞLastName; }
			set { ΞLastName = value; }
		}

		public static Field LastNameMetadata => Metadata.Fields.Get("LastName");

		[LinqToDB.Mapping.Column("FirstName", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[ColumnDeclaration(Name = "FirstName", DataType = LinqToDB.DataType.NVarChar, Length = 100, Null = true)]
		public string FirstName
		{
			get { return ΞFirstName; }
			set { ΞFirstName = value; }
		}

		public static Field FirstNameMetadata => Metadata.Fields.Get("FirstName");

		[LinqToDB.Mapping.Column("MiddleName", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[ColumnDeclaration(Name = "MiddleName", DataType = LinqToDB.DataType.NVarChar, Length = 100, Null = true)]
		public string MiddleName
		{
			get { return ΞMiddleName; }
			set { ΞMiddleName = value; }
		}

		public static Field MiddleNameMetadata => Metadata.Fields.Get("MiddleName");

		[LinqToDB.Mapping.Column("Position", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[ColumnDeclaration(Name = "Position", DataType = LinqToDB.DataType.NVarChar, Length = 50, Null = true)]
		public string Position
		{
			get { return ΞPosition; }
			set { ΞPosition = value; }
		}

		public static Field PositionMetadata => Metadata.Fields.Get("Position");

		[LinqToDB.Mapping.Column("RoleRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
		[ColumnDeclaration(Name = "RoleRef", DataType = LinqToDB.DataType.Guid)]
		public Guid RoleRef
		{
			get { return ΞRoleRef; }
			set { ΞRoleRef = value; }
		}

		public static Field RoleRefMetadata => Metadata.Fields.Get("RoleRef");

		[LinqToDB.Mapping.Association(ThisKey = "RoleRef", OtherKey = "Ref", CanBeNull = true)]
		public SignRole Role
		{
			get { return CodeHelper.GetCached<SignRole>(RoleRef, ref ΞRole); }
			set { CodeHelper.SetCached<SignRole>(ref ΞRole, value, a => RoleRef = a); }
		}

		public string RolePresentation => Ragtime.Presentation.Service.Get(Guid.Parse("2d574b57-aa82-4ed5-94c0-36263294cd72"), RoleRef);

		[LinqToDB.Mapping.Column("UserRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
		[ColumnDeclaration(Name = "UserRef", DataType = LinqToDB.DataType.Guid)]
		public Guid UserRef
		{
			get { return ΞUserRef; }
			set { ΞUserRef = value; }
		}

		public static Field UserRefMetadata => Metadata.Fields.Get("UserRef");

		[LinqToDB.Mapping.Association(ThisKey = "UserRef", OtherKey = "Ref", CanBeNull = true)]
		public Ragtime.Security.User User
		{
			get { return CodeHelper.GetCached<Ragtime.Security.User>(UserRef, ref ΞUser); }
			set { CodeHelper.SetCached<Ragtime.Security.User>(ref ΞUser, value, a => UserRef = a); }
		}

		public string UserPresentation => Ragtime.Presentation.Service.Get(Guid.Parse("59326d0b-1eb1-4c24-944c-cd24c2206de4"), UserRef);

		[LinqToDB.Mapping.Column("Disabled", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
		[ColumnDeclaration(Name = "Disabled", DataType = LinqToDB.DataType.Boolean)]
		public bool Disabled
		{
			get { return ΞDisabled; }
			set { ΞDisabled = value; }
		}

		public static Field DisabledMetadata => Metadata.Fields.Get("Disabled");

		[LinqToDB.Mapping.Column("Notes", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[ColumnDeclaration(Name = "Notes", DataType = LinqToDB.DataType.NVarChar, Length = 4000, Null = true)]
		public string Notes
		{
			get { return ΞNotes; }
			set { ΞNotes = value; }
		}

		public static Field NotesMetadata => Metadata.Fields.Get("Notes");

		[LinqToDB.Mapping.Column("MoreData", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[ColumnDeclaration(Name = "MoreData", DataType = LinqToDB.DataType.NVarChar, Length = 4000, Null = true)]
		public string MoreData
		{
			get { return ΞMoreData; }
			set { ΞMoreData = value; }
		}

		public static Field MoreDataMetadata => Metadata.Fields.Get("MoreData");

		private bool GetHasValue(int flag)
		{
			return ΞHasValue[1 << flag];
		}

		private void SetHasValue(int flag, bool value = true)
		{
			ΞHasValue[1 << flag] = value;
		}

		#endregion

		#region Table methods

		public static ITable<SignParticipant> Table() => Database.GetTable<SignParticipant>();

		public static ITable<T> Table<T>() where T : SignParticipant => Database.GetTable<T>();

		public static ITable<SignParticipant> Table(bool withCalculatedFields) => Database.GetTable<SignParticipant>();

		public static IQueryable<SignParticipant> ApplyParameters(IQueryable<SignParticipant> data, Parameters parameters)
		{
			parameters.Complete();
			parameters.Validate();
			data = data.Where(parameters.GetFilter<SignParticipant>());
			if (!parameters.WithKilled) data = data.Where(_ => !_.Killed);
			return data;
		}

		#endregion

		[Runtime.InitAttribute]
		static void ΞPresentationInitΞ()
		{
			var typeId = Guid.Parse("93b92288-d54d-455b-825c-5858abd7cb17");

			OnMakeNew.Add((e, sourceRef) => e.Presentation = null, "Presentation", "Numerator");
			OnComplete.Add(e => e.GeneratePresentation(), "Presentation", "Numerator");
			Ragtime.Presentation.Service.RegisterProvider(typeId, Ragtime.RefObject.Presentation.Provider);
			AfterStore.Add(e => Record.Update(e), "Presentation", "Numerator");
			AfterDelete.Add((@ref, getOld) => Record.Update(typeId, @ref), "Presentation", "Numerator");
		}
		private BitVector32 ΞHasValue = new BitVector32();

		public SignParticipant() {}

		#region MakeNew method
		public void MakeNew()
		{
			BeforeMakeNew.Delegate?.Invoke(this);
			var sourceRef = Ref;
			Ref = Guid.Empty;
			FamilyRef = Guid.Empty;
			Killed = false;
			OnMakeNew.Delegate?.Invoke(this, sourceRef);
		}
		#endregion
		#region Records methods
		public static IQueryable<SignParticipant> Records(bool withKilled, bool withHidden)
		{
			IQueryable<SignParticipant> data = Table(true);
			if (!withKilled) data = data.Where(_ => !_.Killed);
			if (!withHidden) data = data.Where(_ => !_.Hidden);
			return data;
		}

		public static IQueryable<SignParticipant> Records()
		{
			return Records(false, false);
		}

		public static IQueryable<SignParticipant> Records(bool withKilled)
		{
			return Records(withKilled, false);
		}
		#endregion

		#region Presentation helpers

		public void GeneratePresentation()
		{
			this.Presentation = null;
			
			GetPresentation();

			if (this.Presentation == null || this.Presentation == "") this.Presentation = Name ?? "";

		}



		private void GetPresentation()
		{

			this.Presentation = LastName;

			if (!NullOrEmpty.IsNullOrEmpty(FirstName))
			{
				this.Presentation += " " + FirstName;

				if (!NullOrEmpty.IsNullOrEmpty(MiddleName))
				{
		
					this.Presentation += " " + MiddleName;

				}

			}

			if (!NullOrEmpty.IsNullOrEmpty(Position))
				this.Presentation += " - " + Position;

		}




		public static string PresentationOf(Guid @ref, string defaultValue = "(неизвестно)")
		{
			return Ragtime.Presentation.Service.Get(Guid.Parse("93b92288-d54d-455b-825c-5858abd7cb17"), @ref) ?? defaultValue;

		}

		#endregion

		#region ReadWrite methods

		public static SignParticipant Get(Guid @ref, bool withTableParts = false)
		{
			var value = TryGet(@ref, withTableParts);

			OperationError.ThrowIf(value == null, "C549B6378222.SignParticipant", "SignParticipant не найден." + "Ref=" + @ref);

			return value;
		}

		public static SignParticipant TryGet(Guid @ref, bool withTableParts = false)
		{
			var value = Records(true, true).Where(_ => _.Ref == @ref).FirstOrDefault();

			if (value != null && withTableParts) value.LoadTableParts();

			return value;
		}

		public void Write()
		{
			using (var tx = Database.Current.EnterTransaction())
			{
				Complete();
				Calculate();
				Validate();
				Store();
				tx.Commit();
			}
		}

		public static void Write(IEnumerable<SignParticipant> records)
		{
			using (var tx = Database.Current.EnterTransaction())
			{
				foreach (var record in records)
				{
					record.Complete();
					record.Calculate();
					record.Validate();
				}
				Store(records);
				tx.Commit();
			}
		}

		#endregion

		#region Workflow

		#region Complete methods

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
			if(NullOrEmpty.IsNullOrEmpty(Name))
			{
				if(!NullOrEmpty.IsNullOrEmpty(LastName))
				{
					Name = LastName;
					if(!NullOrEmpty.IsNullOrEmpty(FirstName))
					{
						Name += " " + FirstName[0] + ".";
						if(!NullOrEmpty.IsNullOrEmpty(MiddleName))
						{
							Name += MiddleName[0] + ".";
						}
					}
				}
			}
		}
		#endregion

		#region Calculation methods

		public IEnumerable<string> Calculate(IEnumerable<string> sources = null)
		{
			var result = new HashSet<string>();

			void writeResult(IEnumerable<string> value)
			{
				foreach (var item in value)
				{
					result.Add(item);
				}
			}

			OnCalculate.Delegate?.Invoke(this, sources, writeResult);

			return result;
		}

		#endregion

		#region Validate methods
		// Действия в этом методе не должны изменять объект
		public void Validate()
		{
			SignParticipant old = null;
			Func <SignParticipant>getOld = () =>
			{
				if (old == null && Ref != Guid.Empty)
				{
					using (Database.UseMarsClone())
					{
						old = TryGet(Ref, false);
					}
				}
				return old;
			};

			EntityDiff diff = null;

			Func<EntityDiff> getDiff = () =>
			{
				if (diff == null) diff = new Diff().Get(getOld(), this);
				return diff;
			};

			var ruleSet = GetRuleSet(this);
			var location = "Документ" + (Presentation == null ? "" : ".\n(" + Presentation + ")");


			ApplicationError.ThrowIf(ruleSet.Ref.Required == true && NullOrEmpty.IsNullOrEmpty(Ref), () => "Поле 'Ссылка': значение не указано." + " Расположение: " + location);
			ApplicationError.ThrowIf(ruleSet.FamilyRef.Required == true && NullOrEmpty.IsNullOrEmpty(FamilyRef), () => "Поле 'FamilyRef': значение не указано." + " Расположение: " + location);
			ApplicationError.ThrowIf(ruleSet.Presentation.Required == true && (Presentation?.Trim() ?? "") == "", () => "Поле 'Заголовок': значение не указано." + " Расположение: " + location);
			ApplicationError.ThrowIf(ruleSet.Hidden.Required == true && NullOrEmpty.IsNullOrEmpty(Hidden), () => "Поле 'Признак скрытой записи': значение не указано." + " Расположение: " + location);
			ApplicationError.ThrowIf(ruleSet.Ver.Required == true && NullOrEmpty.IsNullOrEmpty(Ver), () => "Поле 'Ver': значение не указано." + " Расположение: " + location);
			ApplicationError.ThrowIf(ruleSet.Killed.Required == true && NullOrEmpty.IsNullOrEmpty(Killed), () => "Поле 'Удалено': значение не указано." + " Расположение: " + location);
			ApplicationError.ThrowIf(ruleSet.LookupText.Required == true && (LookupText?.Trim() ?? "") == "", () => "Поле 'LookupText': значение не указано." + " Расположение: " + location);
			ApplicationError.ThrowIf(ruleSet.Code.Required == true && (Code?.Trim() ?? "") == "", () => "Поле 'Код': значение не указано." + " Расположение: " + location);
			ApplicationError.ThrowIf(ruleSet.Name.Required == true && (Name?.Trim() ?? "") == "", () => "Поле 'Название': значение не указано." + " Расположение: " + location);
			ApplicationError.ThrowIf(ruleSet.LastName.Required == true && (LastName?.Trim() ?? "") == "", () => "Поле 'Фамилия': значение не указано." + " Расположение: " + location);
			ApplicationError.ThrowIf(ruleSet.FirstName.Required == true && (FirstName?.Trim() ?? "") == "", () => "Поле 'Имя': значение не указано." + " Расположение: " + location);
			ApplicationError.ThrowIf(ruleSet.MiddleName.Required == true && (MiddleName?.Trim() ?? "") == "", () => "Поле 'Отчество': значение не указано." + " Расположение: " + location);
			ApplicationError.ThrowIf(ruleSet.Position.Required == true && (Position?.Trim() ?? "") == "", () => "Поле 'Должность': значение не указано." + " Расположение: " + location);
			ApplicationError.ThrowIf(ruleSet.Role.Required == true && NullOrEmpty.IsNullOrEmpty(RoleRef), () => "Поле 'Роль': значение не указано." + " Расположение: " + location);
			ApplicationError.ThrowIf(ruleSet.User.Required == true && NullOrEmpty.IsNullOrEmpty(UserRef), () => "Поле 'Пользователь': значение не указано." + " Расположение: " + location);
			ApplicationError.ThrowIf(ruleSet.Disabled.Required == true && NullOrEmpty.IsNullOrEmpty(Disabled), () => "Поле 'Неактивен': значение не указано." + " Расположение: " + location);
			ApplicationError.ThrowIf(ruleSet.Notes.Required == true && (Notes?.Trim() ?? "") == "", () => "Поле 'Комментарий': значение не указано." + " Расположение: " + location);
			ApplicationError.ThrowIf(ruleSet.MoreData.Required == true && (MoreData?.Trim() ?? "") == "", () => "Поле 'Доп.данные': значение не указано." + " Расположение: " + location);

			OnValidate.Delegate?.Invoke(this, getOld, getDiff);
		}

		#endregion

		#region ApplyRules methods

		public void ApplyRules()
		{
			if (NullOrEmpty.IsNullOrEmpty(Ref)) Ref = DbId.New();

			if (Presentation != null && Presentation.Length > 255) Presentation = Presentation.Substring(0, 255);
			if (LookupText != null && LookupText.Length > 1000) LookupText = LookupText.Substring(0, 1000);

			OnApplyRules.Delegate?.Invoke(this);
		}

		#endregion

		#region Store methods
		public void Store()
		{
			using (var tx = Database.Current.EnterTransaction())
			{
				ΞPreStore();
				BeforeStore.Delegate?.Invoke(this);

				Database.InsertOrReplace(this);
				WriteLog();

				AfterStore.Delegate?.Invoke(this);
				tx.Commit();
			}
			Ragtime.RefObject.Signal.Notify(Metadata.Id, FamilyRef, Ver);
		}

		public static void Store(IEnumerable<SignParticipant> records)
		{
			using (var tx = Database.Current.EnterTransaction())
			{
				foreach (var record in records)
				{
					record.ΞPreStore();

					BeforeStore.Delegate?.Invoke(record);
				}

				Database.Merge(records);
				WriteLog(records);

				foreach (var record in records)
				{
					AfterStore.Delegate?.Invoke(record);
				}

				tx.Commit();
			}

			foreach (var record in records) Ragtime.RefObject.Signal.Notify(Metadata.Id, record.FamilyRef, record.Ver);
		}

		void ΞPreStore()
		{
			var location = "Документ" + (Presentation == null ? "" : ".\n(" + Presentation + ")");

			if (Presentation != null && Presentation.Length > 255) Presentation = Presentation.Substring(0, 255);
			if (LookupText != null && LookupText.Length > 1000) LookupText = LookupText.Substring(0, 1000);

			ApplicationError.ThrowIf(Code != null && Code.Length > 10, () => "Поле 'Код' слишком длинное. Расположение: " + location);
			ApplicationError.ThrowIf(Name != null && Name.Length > 255, () => "Поле 'Название' слишком длинное. Расположение: " + location);
			ApplicationError.ThrowIf(LastName != null && LastName.Length > 100, () => "Поле 'Фамилия' слишком длинное. Расположение: " + location);
			ApplicationError.ThrowIf(FirstName != null && FirstName.Length > 100, () => "Поле 'Имя' слишком длинное. Расположение: " + location);
			ApplicationError.ThrowIf(MiddleName != null && MiddleName.Length > 100, () => "Поле 'Отчество' слишком длинное. Расположение: " + location);
			ApplicationError.ThrowIf(Position != null && Position.Length > 50, () => "Поле 'Должность' слишком длинное. Расположение: " + location);
			ApplicationError.ThrowIf(Notes != null && Notes.Length > 4000, () => "Поле 'Комментарий' слишком длинное. Расположение: " + location);
			ApplicationError.ThrowIf(MoreData != null && MoreData.Length > 4000, () => "Поле 'Доп.данные' слишком длинное. Расположение: " + location);
		}

		#endregion
		#region Delete methods

		public static void Delete(Guid @ref)
		{
			SignParticipant old;
			using (Database.UseMarsClone())
			{
				old = TryGet(@ref);
			}

			Delete(@ref, () => old);
		}

		static void Delete(Guid @ref, Func<SignParticipant> getOld)
		{
			using (var tx = Database.Current.EnterTransaction())
			{
				BeforeDelete.Delegate?.Invoke(@ref, getOld);

				_Delete(@ref);

				AfterDelete.Delegate?.Invoke(@ref, getOld);
				tx.Commit();
			}
		}

		static void _Delete(Guid @ref)
		{
			Table().Where(_ => _.Ref == @ref).Delete();
		}

		void IRefObject._Delete() => _Delete(Ref);

		public void Delete() => Delete(Ref, () => this);

		private static void AfterDeleteRole(Guid @ref, Func<SignRole> getOld)
		{
			Records().Where(_ => _.RoleRef == @ref).Delete();
		}

		#endregion
		#region Kill/Revive methods

		public void Kill()
		{
			using (var tx = Database.Current.EnterTransaction())
			{
				BeforeKill.Delegate?.Invoke(this);

				Killed = true;
				Store();

				AfterKill.Delegate?.Invoke(this);
				tx.Commit();
			}
		}

		public void Revive()
		{
			OperationError.ThrowIf(!Killed, "407823092DCC", "Запись не помечена как удаленная");
			using (var tx = Database.Current.EnterTransaction())
			{
				BeforeRevive.Delegate?.Invoke(this);

				Killed = false;
				Write();

				AfterRevive.Delegate?.Invoke(this);
				tx.Commit();
			}
		}
		#endregion
		#region Post/Unpost methods
		public void Present()
		{
		}
		#endregion
		#endregion

		#region Log methods

		public void WriteLog() => Ragtime.RefObject.Log.CodeHelper.WriteLog(this);

		public static void WriteLog(IEnumerable<SignParticipant> records) => Ragtime.RefObject.Log.CodeHelper.WriteLog(records, SignParticipant.Metadata);

		public void AddLog(Log logRecord) => Ragtime.RefObject.Log.CodeHelper.AddLog(this, logRecord);

		public Log AddLog(Action<Log> init) => Ragtime.RefObject.Log.CodeHelper.AddLog(this, init);

		public Log[] GetLog(string op = null) => Ragtime.RefObject.Log.CodeHelper.GetLog(this, op);

		#endregion

		#region IReferencable impementation

		Guid RefObject.IReferencable.TypeId => GetMetadata().Id;
		#endregion

		#region TableParts support
		#region GetTablePart

		public IEnumerable<object> GetTablePart(string name)
		{
			switch (name)
			{
				default: throw new OperationError("18E98E730B62", "Табличная часть не найдена: " + name);
			}
		}
		#endregion
		#region RemoveEmptyLinesFromTableParts

		public void RemoveEmptyLinesFromTableParts()
		{
		}
		#endregion
		#region LoadTableParts

		public void LoadTableParts()
		{
		}
		#endregion
		#region LinkTableParts

		public void LinkTableParts(bool finalize)
		{
		}
		#endregion
		#endregion

		#region Api

		#region InitApi method
		
		[Runtime.InitAttribute]
		static void ΞApiInitΞ()
		{
			Ref<SignParticipant>.Initialize();
			Array<Ref<SignParticipant>>.Initialize();

			OnDeserialized += e => e.LinkTableParts(true);

			DoInitializeDatabase();
		}

		private static void DoInitializeDatabase()
		{
			SignRole.AfterDelete += AfterDeleteRole;
		}

		[System.Runtime.Serialization.OnDeserialized]
		void ΞOnDeserializedΞ(System.Runtime.Serialization.StreamingContext context)
		{
			OnDeserialized?.Invoke(this);
		}


		#endregion

		#region IRefObject implementation
		public static UnsecuredGuard Guard => new UnsecuredGuard();

		IGuard IRefObject.Guard => Guard;

		public static IQueryable<SignParticipant> PermittedRecords(bool withKilled)
		{
			return Records(withKilled);
		}

		public static IQueryable<SignParticipant> PermittedRecords()
		{
			return PermittedRecords(false);
		}

		bool IRefObject.IsFolder { get => false; set { } }

		public void GenerateLookupText()
		{
			FullTextBuilder builder = new FullTextBuilder();
			builder.Add(this.Presentation, false);
			builder.Add(this.Code);
			LookupText = builder.Build();
			
		}

		[Runtime.InitAttribute]
		public static void ΞFullTextLookupInitΞ()
		{
			OnMakeNew.Add((e, sourceRef) => e.LookupText = null, "FullText", "Presentation");
			OnComplete.Add(e => 
			{ 
				e.GenerateLookupText();
				
			}, "FullText", "Presentation");
		}

		#endregion

		#region Расширения объекта
		#region Traits
		
		Traits ΞTraits = new Traits();

		public T GetTrait<T>(bool create = false) where T : ITrait => ΞTraits.Get<T>(this, create);

		public IEnumerable<ITrait> GetTraits() => ΞTraits.GetActive(this);
		
		public void SetTrait<T>(T value)  where T : ITrait => ΞTraits.Set(this, value);
		
		public void RemoveTrait<T>() => ΞTraits.Remove<T>();
		
		ref Traits IRefObject.Traits => ref ΞTraits;

		public static void OnQueryTrait<T>(Func<SignParticipant, T> handler) where T : ITrait => Traits.SetQueryTraitHandle(typeof(SignParticipant), typeof(T), a => handler(a as SignParticipant));

		[Runtime.InitAttribute]
		public static void ΞTraitsInitΞ()
		{
			var type = typeof(SignParticipant);
			if (!Trait.Exists(type)) return;

			BeforeMakeNew += e => e.ΞTraits.GetAll(e, true);
			OnMakeNew += (owner, sourceRef) => Trait.CodeHelper.MakeNew(owner, sourceRef);
			OnComplete += owner => Trait.CodeHelper.Complete(owner);
			OnCalculate += (owner, sources, result) => Trait.CodeHelper.Calculate(owner, sources, result);
			OnValidate += (owner, getOld, getDiff) => Trait.CodeHelper.Validate(owner);
			OnApplyRules += owner => Trait.CodeHelper.ApplyRules(owner);
			BeforeStore += owner => Trait.CodeHelper.BeforeStore(owner);
			AfterStore += owner => Trait.CodeHelper.Store(owner);
			BeforeDelete += (ownerRef, getOld) => Trait.CodeHelper.BeforeDelete(type, ownerRef, getOld);
			AfterDelete += (ownerRef, getOld) => Trait.CodeHelper.Delete(type, ownerRef, getOld);
			BeforeKill += owner => Trait.CodeHelper.BeforeKill(owner);
			AfterKill += owner => Trait.CodeHelper.AfterKill(owner);
			BeforeRevive += owner => Trait.CodeHelper.BeforeRevive(owner);
			AfterRevive += owner => Trait.CodeHelper.AfterRevive(owner);
		}

		#endregion

		#region Slaves
		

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

		[Runtime.InitAttribute]
		static void ΞSlavesInitΞ()
		{
			AfterStore.Add(e =>
			{
				if (e.GetHasValue(1)) Ragtime.RefObject.Slaves.CodeHelper.StoreSlaves(e.Slaves, e.Ref);
			});
			AfterDelete.Add((@ref, getOld) =>
			{
				Ragtime.RefObject.Slaves.CodeHelper.DeleteSlaves<SignParticipant>(Metadata.Id, @ref);
			});
			AfterKill.Add(e =>
			{
				Ragtime.RefObject.Slaves.CodeHelper.KillSlaves<SignParticipant>(Metadata.Id, e.Ref);
				e.ΞSlaves = null;
				e.SetHasValue(1, false);

			});
			AfterRevive.Add(e =>
			{
				Ragtime.RefObject.Slaves.CodeHelper.ReviveSlaves<SignParticipant>(Metadata.Id, e.Ref);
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

		#endregion

		#region Event methods

		public static Event<EntityEventHandler<SignParticipant>> BeforeMakeNew = new Event<EntityEventHandler<SignParticipant>>();
		public static Event<NewEventHandler<Guid, SignParticipant>> OnMakeNew = new Event<NewEventHandler<Guid, SignParticipant>>();
		public static Event<EntityEventHandler<SignParticipant>> OnComplete = new Event<EntityEventHandler<SignParticipant>>();
		public static Event<CalculationEventHandler<SignParticipant>> OnCalculate = new Event<CalculationEventHandler<SignParticipant>>();
		public static Event<ValidateEventHandler<SignParticipant>> OnValidate = new Event<ValidateEventHandler<SignParticipant>>();
		public static Event<EntityEventHandler<SignParticipant>> OnApplyRules = new Event<EntityEventHandler<SignParticipant>>();
		public static Event<EntityEventHandler<SignParticipant>> BeforeStore = new Event<EntityEventHandler<SignParticipant>>();
		public static Event<EntityEventHandler<SignParticipant>> AfterStore = new Event<EntityEventHandler<SignParticipant>>();
		public static Event<DeleteEventHandler<Guid, SignParticipant>> BeforeDelete = new Event<DeleteEventHandler<Guid, SignParticipant>>();
		public static Event<DeleteEventHandler<Guid, SignParticipant>> AfterDelete = new Event<DeleteEventHandler<Guid, SignParticipant>>();
		public static Event<EntityEventHandler<SignParticipant>> BeforeKill = new Event<EntityEventHandler<SignParticipant>>();
		public static Event<EntityEventHandler<SignParticipant>> AfterKill = new Event<EntityEventHandler<SignParticipant>>();
		public static Event<EntityEventHandler<SignParticipant>> BeforeRevive = new Event<EntityEventHandler<SignParticipant>>();
		public static Event<EntityEventHandler<SignParticipant>> AfterRevive = new Event<EntityEventHandler<SignParticipant>>();
		public static Event<StoreSlaveEventHandler<Guid>> AfterStoreSlave = new Event<StoreSlaveEventHandler<Guid>>();

		#endregion

		#region Rule methods

		public static RuleSet GetRuleSet(object _entity)
		{
			var entity = _entity as SignParticipant;

			var result = new RuleSet();

			if (entity != null) 
			{
				foreach(var item in entity.ΞTraits.GetActive(entity))
					result.Traits[item.TypeId] = item.GetRuleSet();
			}
			result.TurnRecommendedIntoRequired();
			if (entity?.Killed ?? false) result.ReadOnly();
			return result;

		}

		[GeneratedCode("Ragtime", "0")]
		public class RuleSet : IRuleSet
		{

			public FieldState Ref = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			public FieldState FamilyRef = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			public FieldState Presentation = new FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState Hidden = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			public FieldState Log = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			[JsonIgnore] 
			public FieldState Slaves = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			public FieldState Ver = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			public FieldState Killed = new FieldState { ReadOnly = true, Hidden = true, Required = false, Recommended = false, Disabled = false };
			[JsonIgnore] 
			public FieldState LookupText = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState Code = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState Name = new FieldState { ReadOnly = false, Hidden = false, Required = true, Recommended = true, Disabled = false };
			public FieldState LastName = new FieldState { ReadOnly = false, Hidden = false, Required = true, Recommended = true, Disabled = false };
			public FieldState FirstName = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState MiddleName = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState Position = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState Role = new FieldState { ReadOnly = false, Hidden = false, Required = true, Recommended = true, Disabled = false };
			public FieldState User = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState Disabled = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState Notes = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState MoreData = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };

			public readonly Dictionary<Guid, IRuleSet> Traits = new Dictionary<Guid, IRuleSet>();

			public RuleSet()
			{

			}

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
				action(Code);
				action(Name);
				action(LastName);
				action(FirstName);
				action(MiddleName);
				action(Position);
				action(Role);
				action(User);
				action(Disabled);
				action(Notes);
				action(MoreData);

				foreach (var trait in Traits.Values)
					trait.ForEach(action);
			}

			public void ReadOnly() => ForEach(a => a.ReadOnly = true);

			public void TurnRecommendedIntoRequired() =>
				ForEach(a =>
				{
					if (a.Recommended == true)
						a.Required = true;
				});

		}

		#endregion
		#endregion

		#region Importable/exportable support
		IMetadataObject IExportable.Metadata => Metadata;

		string IExportable.GetKey() => $"{Metadata.FullName}[{Ref}]";

		string IExportable.Title => Metadata.Ui.Caption + " - " + Presentation;

		void IExportable.Validate() => Ragtime.RefObject.ImportExport.CodeHelper.ExportValidate(this);

		IEnumerable<IExportable> IExportable.GetSlaves() => Slaves.Cast<IExportable>();

		string IImportable.GetKey() => $"{Metadata.FullName}[{Ref}]";

		string IImportable.Title => Metadata.Ui.Caption + " - " + Presentation;

		bool IImportable.Prepare(JObject data) => Ragtime.RefObject.ImportExport.CodeHelper.ImportPrepare(this, data);

		void IImportable.Write() => Write();

		void IImportable.Delete(JObject data) => Ragtime.RefObject.ImportExport.CodeHelper.ImportDelete(this, data);
		#endregion

		#region DataService methods
		[Ragtime.DataService.Service("Ragtime.SignSheet.SignParticipant")]
		internal class ΞDataServiceΞ
		{
			// Запрос списка записей
			[Ragtime.DataService.MethodAttribute]
			public static void QuerySignParticipants(Ragtime.DataService.Call call)
			{
				var result = SignParticipant.PermittedRecords()
										    .Where(call.TryGetParam<DynamicFilter<SignParticipant>>("filter"))
										    .ToArray();

				call.SetResult(result, new SerializerSettings(false, true, default(SerializationDepth), false, false, true, false, TypeNameHandling.None, null, NullValueHandling.Include, null));
			}

		}
		#endregion
		#endregion

		public class Diff
		{
			public EntityDiff Get(SignParticipant a, SignParticipant b)
			{
				CompareSignParticipant(a, b);

				return _Result.Build();
			}


			private EntityDiff.Builder _Result = new EntityDiff.Builder();


			private bool CompareSignParticipant(SignParticipant a, SignParticipant b)
			{
				bool changed = false;
				changed |= _Result.Set(SignParticipant.Metadata.Fields.GetGetter("Ref"), a.Ref != b.Ref);
				changed |= _Result.Set(SignParticipant.Metadata.Fields.GetGetter("FamilyRef"), a.FamilyRef != b.FamilyRef);
				changed |= _Result.Set(SignParticipant.Metadata.Fields.GetGetter("Presentation"), a.Presentation != b.Presentation);
				changed |= _Result.Set(SignParticipant.Metadata.Fields.GetGetter("Hidden"), !a.Hidden.Equals(b.Hidden));
				changed |= _Result.Set(SignParticipant.Metadata.Fields.GetGetter("Ver"), a.Ver != b.Ver);
				changed |= _Result.Set(SignParticipant.Metadata.Fields.GetGetter("Killed"), !a.Killed.Equals(b.Killed));
				changed |= _Result.Set(SignParticipant.Metadata.Fields.GetGetter("LookupText"), a.LookupText != b.LookupText);
				changed |= _Result.Set(SignParticipant.Metadata.Fields.GetGetter("Code"), a.Code != b.Code);
				changed |= _Result.Set(SignParticipant.Metadata.Fields.GetGetter("Name"), a.Name != b.Name);
				changed |= _Result.Set(SignParticipant.Metadata.Fields.GetGetter("LastName"), a.LastName != b.LastName);
				changed |= _Result.Set(SignParticipant.Metadata.Fields.GetGetter("FirstName"), a.FirstName != b.FirstName);
				changed |= _Result.Set(SignParticipant.Metadata.Fields.GetGetter("MiddleName"), a.MiddleName != b.MiddleName);
				changed |= _Result.Set(SignParticipant.Metadata.Fields.GetGetter("Position"), a.Position != b.Position);
				changed |= _Result.Set(SignParticipant.Metadata.Fields.GetGetter("RoleRef"), a.RoleRef != b.RoleRef);
				changed |= _Result.Set(SignParticipant.Metadata.Fields.GetGetter("UserRef"), a.UserRef != b.UserRef);
				changed |= _Result.Set(SignParticipant.Metadata.Fields.GetGetter("Disabled"), !a.Disabled.Equals(b.Disabled));
				changed |= _Result.Set(SignParticipant.Metadata.Fields.GetGetter("Notes"), a.Notes != b.Notes);
				changed |= _Result.Set(SignParticipant.Metadata.Fields.GetGetter("MoreData"), a.MoreData != b.MoreData);

				return changed;
			}

			private bool CompareSignParticipant(IReadOnlyList<SignParticipant> a, IReadOnlyList<SignParticipant> b)
			{
				bool changed = false;

				if (ReferenceEquals(a, b))
					changed = false;
				else if (a == null || b == null)
					changed = true;
				else if (a.Count != b.Count)
					changed = true;
				else
				{
					for (var i = 0; i < a.Count; i++)
					{
						if (CompareSignParticipant(a[i], b[i]))
						{
							changed = true;
							break;
						}
					}
				}

				return _Result.Set(SignParticipant.Metadata, changed);

			}

		}

	}
}

#pragma warning restore
