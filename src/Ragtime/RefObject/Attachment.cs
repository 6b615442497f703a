using LinqToDB;
using LinqToDB.Mapping;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ragtime.Calculation;
using Ragtime.Client;
using Ragtime.Data;
using Ragtime.DataService;
using Ragtime.ImportExport;
using Ragtime.Metadata;
using Ragtime.Runtime;
using Ragtime.RefObject;
using Ragtime.Security;
using Ragtime.Serialization;
using Ragtime.TableViewer;
using Ragtime.ViewModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.ComponentModel;
using Ragtime.Word;

namespace Ragtime.RefObject
{
	/// <summary>
	/// Вложения
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
	[Metadata.Metadata("H4sIAAAAAAAACr1VW08aQRT+K5N5apNyUaHSBDACUkm0GlBfmqYZdmdx2r2Q2aGVPqlt+mITE9OkTR96sQ99RStWBfUvzP6S/oWe2QUEpJSnvgzsXL7LOWfm/G5dJ+e2LBO9oNxljp3CU+EoRtTWHJ3ZlRSuCSOUwHPpZJEaK+VnVBOooKdwPpHJTOWzmdDCTDQfis3GEqH52IOpUCI/k4jNxjPZ3EwWo0fEom6VaDSFi6QimEXDPZhgNYXnhSDapkVtmClpm9QiG10pMZxO5hwtLb942/JMXsDYlNeyBeOlvPT2ZBN5b2RDnsuWt5eMqK3JknA4qdAOeIf1aT9JBDZRrcaZqKMcc0nZpGBI8Br119Y40Z4vMhdw6mk1m4wMTCXXGcpRkwpaAq22YJqbwsEERllSFb50eQAyr+SpL/VMNntLq2aNE3N4g7ePUUFTBw2CDBKqkirlmsmqvqQ8o6becbTy0qYcgojRWr0K3w9rTMcIrINZaiB5AqAX3mvZVsDermyE5DEwNWChCWF6572VDYyKNZO64YKxYFVFPYUXOHc4RussvMh0ndp94bjFrWgL+gh6eQhGr/+DglVOXcgkUeHs6nAFh3L1AW5y8H5QCdRXUBzhEnsFZ+LR6BgdRUr0Fdus/0WJovXTAMOa01/GamVIyAFE5gT5YRhI+WjyYc9l1wmqK7BadhxzCP+7t6MC7d+P1i2AZWLrRNXuGIRD/+wRBKvp7QLa/i2UHCeGGIPwA05ug7ErsAl3dZIY5plJ1b+xSfwo295+756r0hnM4nQ8PgmX2tzlYeoZGCD5Cui/VJ142/eQPFJcql7+DbsMr0uQ8DEWgosxxoIqxBFc/7oNOepqnPksY/k/APFPSIyqvmN1J0bGcBicCNJLd13Qx0+69/wbQJz42T4FY234ag6YK9iCcls9coHqLleAtUF4mdlEVeOgCItsjRQxPextEhXoTpm49H7sbh8L/KqX3iCmO0Fws44V9Isxgf0ErO2bh87vUufDvmLRTnq7dEvQSW7RLTl2ZdJ8foYmeObtgNdObxkdyIKt060OfAEk+HTQrG5aCGyK9Bpy+g8zRxF4DAgAAA==", true)]
	[MetadataLocation("Ragtime", "Ragtime.RefObject.Attachment", "Ragtime.RefObject.Attachment", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\Ragtime\\Src\\RefObject\\Attachments\\Attachment.metadata")]
	[MetadataItem(typeof(Attachment), "f8bb1fcb-e30f-4748-a491-8f38475bcd3c", "")]
	[Table("Ragtime_Attachment", IsColumnAttributeRequired = true)]
	public partial class Attachment : IRefObject, IReferencable, Security.IAny, IHasHistory, IHasFulltextLookup, Ragtime.ImportExport.IExportable, Ragtime.ImportExport.IImportable
	{
		private Guid ΞRef;

		private Guid ΞFamilyRef;

		private String ΞPresentation;

		private Boolean ΞHidden;

		private List<Ragtime.Log> ΞLog;

		private List<IRefObject> ΞSlaves;

		private Guid ΞVer;

		private Boolean ΞKilled;

		private Guid ΞCreateUserRef;

		private Security.User ΞCreateUser;

		private DateTimeOffset ΞCreateDate;

		private Guid ΞModifyUserRef;

		private Security.User ΞModifyUser;

		private DateTimeOffset ΞModifyDate;

		private String ΞLookupText;

		private Guid ΞOwnerRef;

		private Guid ΞOwnerTypeId;

		private String ΞOwnerPresentation;

		private Guid ΞTypeRef;

		private AttachmentType ΞType;

		private Boolean ΞObsolete;

		private Boolean ΞMandatory;

		private Boolean ΞDraft;

		private String ΞFileName;

		private Int32 ΞSize;

		private String ΞMimeType;

		private String ΞDescription;

		private Byte[] ΞData;

		private String ΞData2;

		private String ΞComment;

		private String ΞLongDescription;

		private BitVector32 ΞHasValue = new BitVector32();

		public static EntityEventHandler<Attachment> OnDeserialized;

		private Traits ΞTraits;

		public Attachment()
		{
		}

		[UiAttribute]
		public static String GetData(Guid @ref)
		{
			Attachment attachment = PermittedRecords()
				.Where(@_ => @_.Ref == @ref)
				.FirstOrDefault();
			
			ApplicationError.ThrowIf(attachment == null, "Файл не найден или у Вас нет прав на его чтение");
			
			if (attachment.Data == null)
				return null;
			else
			{
				return new Blob()
				{
					MimeType = attachment.MimeType,
					FileName = attachment.FileName,
					Durable = false
				}.Set(attachment.Data).ToString();
			}
		}

		[UiAttribute]
		public static String GetPreviewBlob(Guid @ref)
		{
			var attachment = PermittedRecords()
				.Where(@_ => @_.Ref == @ref)
				.FirstOrDefault();
			
			ApplicationError.ThrowIf(attachment == null, "Файл не найден или у Вас нет прав на его чтение");
			
			if (attachment.Data == null)
				return null;
			else
			{
				Guid blobRef = Guid.Empty;
			
				if (attachment.MimeType == "application/vnd.openxmlformats-officedocument.wordprocessingml.document")
				{
					DocxPresenter presenter = new DocxPresenter();
					var body = presenter.Run(attachment.FileName, attachment.Data);
					blobRef = new Blob()
					{
						MimeType = "text/html",
						FileName = Path.ChangeExtension(attachment.FileName, ".html"),
						Durable = false
					}.Set(body);
				}
				else if (attachment.MimeType == "application/pdf" || attachment.MimeType == "text/plain" || attachment.MimeType.StartsWith("image/"))
				{
					blobRef = new Blob()
					{
						MimeType = attachment.MimeType,
						FileName = attachment.FileName,
						Durable = false
					}.Set(attachment.Data);
				}
			
				return blobRef == Guid.Empty ? null : blobRef.ToString();
			}
		}

		[UiAttribute]
		public static String GetPreviewData(Guid @ref)
		{
			Attachment attachment = PermittedRecords()
				.Where(@_ => @_.Ref == @ref)
				.FirstOrDefault();
			
			ApplicationError.ThrowIf(attachment == null, "Файл не найден или у Вас нет прав на его чтение");
			
			if (attachment.Data == null)
				return null;
			else if (attachment.MimeType == "application/vnd.openxmlformats-officedocument.wordprocessingml.document")
				return System.Convert.ToBase64String(new Ragtime.Word.DocxPresenter().Run(attachment.FileName, attachment.Data));
			else if (attachment.MimeType == "application/pdf" || attachment.MimeType == "text/plain" || attachment.MimeType.StartsWith("image/"))
				return System.Convert.ToBase64String(attachment.Data);
			else
				return null;
		}

		public static void ProcessTransition<T>(T obj, Transition transition)
			where T : IRefObject
		{
			var enteringDraft = !transition.FromState.Draft && transition.ToState.Draft;
			if (transition.FromState.Draft && !transition.ToState.Draft || enteringDraft)
			{
				Table()
					.Where(@_ => @_.OwnerRef == ((IReferencable)obj).FamilyRef)
					.Set(@_ => @_.Draft, @_ => enteringDraft)
					.Update();
			}
		}

		/// <summary>
		/// Подключает проверку при записи на запрет изменения вложения, 
		/// не являющегося черновиком. 
		/// Допускается только изменение комментария
		/// </summary>
		[Init]
		public static void SubscribeOnWrite()
		{
			OnValidate += delegate (Attachment data, Func<Attachment> getOld, Func<EntityDiff> getDiff)
			{
				var isNew = getOld() == null;
				var isCommentParsingOnlyChange = !isNew && getDiff().GetQuery().Ignore(
					Metadata.Fields
						.Where(a => a.Name != CommentMetadata.Name)
						.ToArray()).Modified()
					&& !getDiff().GetQuery().Ignore(
					Metadata.Fields
						.Where(a => new[] { CommentMetadata.Name, VerMetadata.Name, CreateDateMetadata.Name, ModifyUserRefMetadata.Name, ModifyDateMetadata.Name, PresentationMetadata.Name, LookupTextMetadata.Name, OwnerPresentationMetadata.Name, data.Data2 == null ? DataMetadata.Name : null }.Contains(a.Name))
						.ToArray()).Modified();
							
				ApplicationError.ThrowIf(!data.Draft && (isNew || !isCommentParsingOnlyChange), "Вы пытаетесь изменить вложение, не являющееся черновиком. Это невозможно.");
			};
		}

		/// <summary>
		/// Количество вложений у объекта
		/// </summary>
		public static int GetCount(Guid ownerRef)
		{
			return Records()
				.Where(@_ => @_.OwnerRef == ownerRef)
				.Count();
		}

		private static void Notify(Guid objectRef)
		{
			Ragtime.Signal.Service.Enqueue($"Attachments.For({objectRef})", GetCount(objectRef));
		}

		[Init]
		public static void InitializeDatabase()
		{
			AfterStore += delegate (Attachment attachment)
			{
				Notify(attachment.OwnerRef);
			};

			AfterDelete += delegate (Guid @ref, Func<Attachment> getOld)
			{
				Notify(getOld().OwnerRef);
			};

			AfterKill += delegate (Attachment attachment)
			{
				Notify(attachment.OwnerRef);
			};
		}

		/// <summary>
		/// Метаданные класса
		/// </summary>
		public static Metadata.RefObject Metadata
		{
			get
			{
				return Cataloque.GetItem<Metadata.RefObject>(typeof(Attachment), true);
			}
		}

		public Metadata.RefObject GetMetadata()
		{
			return Metadata;
		}

		[ColumnDeclaration(Name = "Ref", DataType = LinqToDB.DataType.Guid)]
		[Column("Ref", CanBeNull = false, DataType = LinqToDB.DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0)]
		/// <summary>
		/// Ссылка
		/// </summary>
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

		void DoAfterChangeRef(Guid value)
		{
			LinkTableParts(false);
		}

		public static Field RefMetadata
		{
			get
			{
				return Attachment.Metadata.Fields.Get("Ref");
			}
		}

		[ColumnDeclaration(Name = "FamilyRef", DataType = LinqToDB.DataType.Guid)]
		[Column("FamilyRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid, IsPrimaryKey = false)]
		/// <summary>
		/// Ссылка на тематику в течение всего времени существования тематики
		/// </summary>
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

		public static Field FamilyRefMetadata
		{
			get
			{
				return Attachment.Metadata.Fields.Get("FamilyRef");
			}
		}

		[ColumnDeclaration(Name = "Presentation", DataType = LinqToDB.DataType.NVarChar, Length = 255, Null = true)]
		[Column("Presentation", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		/// <summary>
		/// Заголовок
		/// </summary>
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

		public static Field PresentationMetadata
		{
			get
			{
				return Attachment.Metadata.Fields.Get("Presentation");
			}
		}

		[ColumnDeclaration(Name = "Hidden", DataType = LinqToDB.DataType.Boolean)]
		[Column("Hidden", CanBeNull = false, DataType = LinqToDB.DataType.Boolean, IsPrimaryKey = false)]
		/// <summary>
		/// Запись специальная для использования системой. Для изменения требуется код
		/// </summary>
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

		public static Field HiddenMetadata
		{
			get
			{
				return Attachment.Metadata.Fields.Get("Hidden");
			}
		}

		public List<Ragtime.Log> Log
		{
			get
			{
				if (GetHasValue(0)) return ΞLog;
				
				SetHasValue(0, true);
				
				return ΞLog;
			}

			set
			{
				ΞLog = value;
				SetHasValue(0, true);
			}
		}

		public static Field LogMetadata
		{
			get
			{
				return Attachment.Metadata.Fields.Get("Log");
			}
		}

		public List<IRefObject> Slaves
		{
			get
			{
				if (GetHasValue(1)) return ΞSlaves;
				DoLoadSlaves(ref ΞSlaves);
				
				SetHasValue(1, true);
				
				return ΞSlaves;
			}

			set
			{
				ΞSlaves = value;
				SetHasValue(1, true);
			}
		}

		void DoLoadSlaves(ref List<IRefObject> value)
		{
			value = Ragtime.RefObject.Slaves.CodeHelper.GetSlaves(Metadata.Id, Ref).ToList();
		}

		public static Field SlavesMetadata
		{
			get
			{
				return Attachment.Metadata.Fields.Get("Slaves");
			}
		}

		[ColumnDeclaration(Name = "Ver", DataType = LinqToDB.DataType.Guid)]
		[Column("Ver", CanBeNull = false, DataType = LinqToDB.DataType.Guid, IsPrimaryKey = false)]
		/// <summary>
		/// Контроль версий
		/// </summary>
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

		public static Field VerMetadata
		{
			get
			{
				return Attachment.Metadata.Fields.Get("Ver");
			}
		}

		[ColumnDeclaration(Name = "Killed", DataType = LinqToDB.DataType.Boolean)]
		[Column("Killed", CanBeNull = false, DataType = LinqToDB.DataType.Boolean, IsPrimaryKey = false)]
		/// <summary>
		/// Удалено
		/// </summary>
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

		public static Field KilledMetadata
		{
			get
			{
				return Attachment.Metadata.Fields.Get("Killed");
			}
		}

		[ColumnDeclaration(Name = "CreateUserRef", DataType = LinqToDB.DataType.Guid)]
		[Column("CreateUserRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid, IsPrimaryKey = false)]
		/// <summary>
		/// Кто создал
		/// </summary>
		public Guid CreateUserRef
		{
			get
			{
				return ΞCreateUserRef;
			}

			set
			{
				ΞCreateUserRef = value;
			}
		}

		public static Field CreateUserRefMetadata
		{
			get
			{
				return Attachment.Metadata.Fields.Get("CreateUserRef");
			}
		}

		[Association(ThisKey = "CreateUserRef", OtherKey = "Ref", CanBeNull = true)]
		/// <summary>
		/// Кто создал
		/// </summary>
		public Security.User CreateUser
		{
			get
			{
				return CodeHelper.GetCached(CreateUserRef, ref ΞCreateUser);
			}

			set
			{
				CodeHelper.SetCached(ref ΞCreateUser, value, a => CreateUserRef = a);
			}
		}

		/// <summary>
		/// Кто создал - значение Ссылка в формате строки
		/// </summary>
		/// <value>Строка</value>
		public String CreateUserPresentation
		{
			get
			{
				return Ragtime.Presentation.Service.Get(Guid.Parse("59326d0b-1eb1-4c24-944c-cd24c2206de4"), CreateUserRef);
			}
		}

		[ColumnDeclaration(Name = "CreateDate", DataType = LinqToDB.DataType.DateTimeOffset)]
		[Column("CreateDate", CanBeNull = false, DataType = LinqToDB.DataType.DateTimeOffset, IsPrimaryKey = false)]
		/// <summary>
		/// Дата создания
		/// </summary>
		public DateTimeOffset CreateDate
		{
			get
			{
				return ΞCreateDate;
			}

			set
			{
				ΞCreateDate = value;
			}
		}

		public static Field CreateDateMetadata
		{
			get
			{
				return Attachment.Metadata.Fields.Get("CreateDate");
			}
		}

		[ColumnDeclaration(Name = "ModifyUserRef", DataType = LinqToDB.DataType.Guid)]
		[Column("ModifyUserRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid, IsPrimaryKey = false)]
		/// <summary>
		/// Кто изменил
		/// </summary>
		public Guid ModifyUserRef
		{
			get
			{
				return ΞModifyUserRef;
			}

			set
			{
				ΞModifyUserRef = value;
			}
		}

		public static Field ModifyUserRefMetadata
		{
			get
			{
				return Attachment.Metadata.Fields.Get("ModifyUserRef");
			}
		}

		[Association(ThisKey = "ModifyUserRef", OtherKey = "Ref", CanBeNull = true)]
		/// <summary>
		/// Кто изменил
		/// </summary>
		public Security.User ModifyUser
		{
			get
			{
				return CodeHelper.GetCached(ModifyUserRef, ref ΞModifyUser);
			}
			set
			{
				CodeHelper.SetCached(ref ΞModifyUser, value, a => ModifyUserRef = a);
			}
		}

		/// <summary>
		/// Кто изменил - значение Ссылка в формате строки
		/// </summary>
		/// <value>Строка</value>
		public String ModifyUserPresentation
		{
			get
			{
				return Ragtime.Presentation.Service.Get(Guid.Parse("59326d0b-1eb1-4c24-944c-cd24c2206de4"), ModifyUserRef);
			}
		}

		[ColumnDeclaration(Name = "ModifyDate", DataType = LinqToDB.DataType.DateTimeOffset)]
		[Column("ModifyDate", CanBeNull = false, DataType = LinqToDB.DataType.DateTimeOffset, IsPrimaryKey = false)]
		/// <summary>
		/// Дата изменения
		/// </summary>
		public DateTimeOffset ModifyDate
		{
			get
			{
				return ΞModifyDate;
			}
			set
			{
				ΞModifyDate = value;
			}
		}

		public static Field ModifyDateMetadata
		{
			get
			{
				return Attachment.Metadata.Fields.Get("ModifyDate");
			}
		}

		[ColumnDeclaration(Name = "LookupText", DataType = LinqToDB.DataType.NVarChar, Length = 1000, Null = true)]
		[Column("LookupText", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		/// <summary>
		/// Текст полнотекстового поиска
		/// </summary>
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

		public static Field LookupTextMetadata
		{
			get
			{
				return Attachment.Metadata.Fields.Get("LookupText");
			}
		}

		[ColumnDeclaration(Name = "OwnerRef", DataType = LinqToDB.DataType.Guid)]
		[Column("OwnerRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid, IsPrimaryKey = false)]
		/// <summary>
		/// Ref документа-владельца
		/// </summary>
		public Guid OwnerRef
		{
			get
			{
				return ΞOwnerRef;
			}

			set
			{
				ΞOwnerRef = value;
			}
		}

		public static Field OwnerRefMetadata
		{
			get
			{
				return Attachment.Metadata.Fields.Get("OwnerRef");
			}
		}

		[ColumnDeclaration(Name = "OwnerTypeId", DataType = LinqToDB.DataType.Guid)]
		[Column("OwnerTypeId", CanBeNull = false, DataType = LinqToDB.DataType.Guid, IsPrimaryKey = false)]
		/// <summary>
		/// Тип документа-владельца
		/// </summary>
		public Guid OwnerTypeId
		{
			get
			{
				return ΞOwnerTypeId;
			}

			set
			{
				ΞOwnerTypeId = value;
			}
		}

		public static Field OwnerTypeIdMetadata
		{
			get
			{
				return Attachment.Metadata.Fields.Get("OwnerTypeId");
			}
		}

		[ColumnDeclaration(Name = "OwnerPresentation", DataType = LinqToDB.DataType.NVarChar, Length = 500, Null = true)]
		[Column("OwnerPresentation", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		/// <summary>
		/// Документ
		/// </summary>
		public String OwnerPresentation
		{
			get
			{
				return ΞOwnerPresentation;
			}

			set
			{
				ΞOwnerPresentation = value;
			}
		}

		public static Field OwnerPresentationMetadata
		{
			get
			{
				return Attachment.Metadata.Fields.Get("OwnerPresentation");
			}
		}

		[ColumnDeclaration(Name = "TypeRef", DataType = LinqToDB.DataType.Guid)]
		[Column("TypeRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid, IsPrimaryKey = false)]
		/// <summary>
		/// Вид вложения
		/// </summary>
		public Guid TypeRef
		{
			get
			{
				return ΞTypeRef;
			}

			set
			{
				ΞTypeRef = value;
			}
		}

		public static Field TypeRefMetadata
		{
			get
			{
				return Attachment.Metadata.Fields.Get("TypeRef");
			}
		}

		[Association(ThisKey = "TypeRef", OtherKey = "Ref", CanBeNull = true)]
		/// <summary>
		/// Вид вложения
		/// </summary>
		public AttachmentType Type
		{
			get
			{
				return CodeHelper.GetCached(TypeRef, ref ΞType);
			}

			set
			{
				CodeHelper.SetCached(ref ΞType, value, a => TypeRef = a);
			}
		}

		/// <summary>
		/// Вид вложения - значение Ссылка в формате строки
		/// </summary>
		/// <value>Строка</value>
		public String TypePresentation
		{
			get
			{
				return Ragtime.Presentation.Service.Get(Guid.Parse("e107b019-47a4-41c5-a35a-52fec13c5160"), TypeRef);
			}
		}

		[ColumnDeclaration(Name = "Obsolete", DataType = LinqToDB.DataType.Boolean)]
		[Column("Obsolete", CanBeNull = false, DataType = LinqToDB.DataType.Boolean, IsPrimaryKey = false)]
		/// <summary>
		/// Устарел
		/// </summary>
		public Boolean Obsolete
		{
			get
			{
				return ΞObsolete;
			}

			set
			{
				ΞObsolete = value;
			}
		}

		public static Field ObsoleteMetadata
		{
			get
			{
				return Attachment.Metadata.Fields.Get("Obsolete");
			}
		}

		[ColumnDeclaration(Name = "Mandatory", DataType = LinqToDB.DataType.Boolean)]
		[Column("Mandatory", CanBeNull = false, DataType = LinqToDB.DataType.Boolean, IsPrimaryKey = false)]
		/// <summary>
		/// Требуется
		/// </summary>
		public Boolean Mandatory
		{
			get
			{
				return ΞMandatory;
			}

			set
			{
				ΞMandatory = value;
			}
		}

		public static Field MandatoryMetadata
		{
			get
			{
				return Attachment.Metadata.Fields.Get("Mandatory");
			}
		}

		[ColumnDeclaration(Name = "Draft", DataType = LinqToDB.DataType.Boolean)]
		[Column("Draft", CanBeNull = false, DataType = LinqToDB.DataType.Boolean, IsPrimaryKey = false)]
		/// <summary>
		/// Черновик
		/// </summary>
		public Boolean Draft
		{
			get
			{
				return ΞDraft;
			}

			set
			{
				ΞDraft = value;
			}
		}

		public static Field DraftMetadata
		{
			get
			{
				return Attachment.Metadata.Fields.Get("Draft");
			}
		}

		[ColumnDeclaration(Name = "FileName", DataType = LinqToDB.DataType.NVarChar, Length = 255, Null = true)]
		[Column("FileName", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		/// <summary>
		/// Имя файла
		/// </summary>
		public String FileName
		{
			get
			{
				return ΞFileName;
			}

			set
			{
				ΞFileName = value;
			}
		}

		public static Field FileNameMetadata
		{
			get
			{
				return Attachment.Metadata.Fields.Get("FileName");
			}
		}

		[ColumnDeclaration(Name = "Size", DataType = LinqToDB.DataType.Int32)]
		[Column("Size", CanBeNull = false, DataType = LinqToDB.DataType.Int32, IsPrimaryKey = false)]
		/// <summary>
		/// Размер, байт
		/// </summary>
		public Int32 Size
		{
			get
			{
				return ΞSize;
			}

			set
			{
				ΞSize = value;
			}
		}

		public static Field SizeMetadata
		{
			get
			{
				return Attachment.Metadata.Fields.Get("Size");
			}
		}

		[ColumnDeclaration(Name = "MimeType", DataType = LinqToDB.DataType.NVarChar, Length = 200, Null = true)]
		[Column("MimeType", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		/// <summary>
		/// Тип файла
		/// </summary>
		public String MimeType
		{
			get
			{
				return ΞMimeType;
			}

			set
			{
				ΞMimeType = value;
			}
		}

		public static Field MimeTypeMetadata
		{
			get
			{
				return Attachment.Metadata.Fields.Get("MimeType");
			}
		}

		[ColumnDeclaration(Name = "Description", DataType = LinqToDB.DataType.NVarChar, Length = 255, Null = true)]
		[Column("Description", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		/// <summary>
		/// Заголовок
		/// </summary>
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

		public static Field DescriptionMetadata
		{
			get
			{
				return Attachment.Metadata.Fields.Get("Description");
			}
		}

		[ColumnDeclaration(Name = "Data", DataType = LinqToDB.DataType.Binary, Length = 2147483647, Null = true)]
		[Column("Data", CanBeNull = true, DataType = LinqToDB.DataType.Binary)]
		/// <summary>
		/// Содержимое файла
		/// </summary>
		public Byte[] Data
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

		public static Field DataMetadata
		{
			get
			{
				return Attachment.Metadata.Fields.Get("Data");
			}
		}

		/// <summary>
		/// Содержимое вложения в шестнадцатеричном предоставлении
		/// </summary>
		public String Data2
		{
			get
			{
				if (GetHasValue(2)) return ΞData2;
				
				SetHasValue(2, true);
				
				return ΞData2;
			}

			set
			{
				ΞData2 = value;
				SetHasValue(2, true);
			}
		}

		public static Field Data2Metadata
		{
			get
			{
				return Attachment.Metadata.Fields.Get("Data2");
			}
		}

		[ColumnDeclaration(Name = "Comment", DataType = LinqToDB.DataType.NVarChar, Length = 4000, Null = true)]
		[Column("Comment", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		/// <summary>
		/// Комментарий
		/// </summary>
		public String Comment
		{
			get
			{
				return ΞComment;
			}

			set
			{
				ΞComment = value;
			}
		}

		public static Field CommentMetadata
		{
			get
			{
				return Attachment.Metadata.Fields.Get("Comment");
			}
		}

		[ColumnDeclaration(Name = "LongDescription", DataType = LinqToDB.DataType.NVarChar, Length = 2147483647, Null = true)]
		[Column("LongDescription", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		/// <summary>
		/// Описание
		/// </summary>
		public String LongDescription
		{
			get
			{
				return ΞLongDescription;
			}

			set
			{
				ΞLongDescription = value;
			}
		}

		public static Field LongDescriptionMetadata
		{
			get
			{
				return Attachment.Metadata.Fields.Get("LongDescription");
			}
		}

		private Boolean GetHasValue(Int32 flag)
		{
			return ΞHasValue[1 << flag];
		}

		private void SetHasValue(Int32 flag, Boolean value = true)
		{
			ΞHasValue[1 << flag] = value;
		}

		public static ITable<Attachment> Table()
		{
			return Ragtime.Data.Database.GetTable<Attachment>();
		}

		public static ITable<T> Table<T>()
			where T : Attachment
		{
			return Ragtime.Data.Database.GetTable<T>();
		}

		public static ITable<Attachment> Table(bool withCalculatedFields)
		{
			return Ragtime.Data.Database.GetTable<Attachment>();
		}

		public static IQueryable<Attachment> ApplyParameters(IQueryable<Attachment> data, Parameters parameters)
		{
			parameters.Complete();
			parameters.Validate();

			data = data.Where(parameters.GetFilter<Attachment>());

			if (!parameters.WithKilled)
				data = data.Where(@_ => !@_.Killed);

			return data;
		}

		public static RuleSet GetRuleSet(object _entity)
		{
			var entity = _entity as Attachment;
			var result = new RuleSet();

			if (entity != null)
			{
				foreach (var trait in entity.ΞTraits.GetActive(entity))
					result.Traits[trait.TypeId] = trait.GetRuleSet();
			}

			result.TurnRecommendedIntoRequired();
			entity?.DoGetRuleSet(result);

			if (entity?.Killed ?? false)
				result.ReadOnly();

			return result;
		}

		private void DoGetRuleSet(RuleSet ruleSet)
		{
			if (!Draft)
			{
				ruleSet.ForEach(@field =>
					@field.ReadOnly = @field != ruleSet.Comment);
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

			DoMakeNew(sourceRef);
		}

		private void DoMakeNew(Guid sourceRef)
		{
			Draft = true;
		}

		public static IQueryable<Attachment> Records(bool withKilled, bool withHidden)
		{
			IQueryable<Attachment> data = Table(true);

			if (!withKilled)
				data = data.Where(_ => !_.Killed);

			if (!withHidden)
				data = data.Where(_ => !_.Hidden);

			return data;
		}

		public static IQueryable<Attachment> Records()
		{
			return Records(false, false);
		}

		public static IQueryable<Attachment> Records(bool withKilled)
		{
			return Records(withKilled, false);
		}

		public void GeneratePresentation()
		{
			this.Presentation = null;
			GetPresentation();
			if (this.Presentation == null || this.Presentation == "")
				this.Presentation = Ref.ToString();
		}

		void GetPresentation()
		{
			Presentation = Type.Name ?? "";
			if ((Description).IsNotNullOrEmpty())
				this.Presentation += ": " + Description;
		}

		public static String PresentationOf(Guid @ref, String defaultValue = "(неизвестно)")
		{
			return Ragtime.Presentation.Service.Get(Guid.Parse("f8bb1fcb-e30f-4748-a491-8f38475bcd3c"), @ref) ?? defaultValue;
		}

		/// <summary>
		/// Инициализация механизма кэшировния и регистрация представления
		/// </summary>
		[Init]
		static void ΞPresentationInitΞ()
		{
			var typeId = Guid.Parse("f8bb1fcb-e30f-4748-a491-8f38475bcd3c");

			OnMakeNew.Add(delegate (Attachment item, Guid sourceRef)
				{ item.Presentation = null; },
				"Presentation",
				"Numerator");

			OnComplete.Add(delegate (Attachment item)
				{ item.GeneratePresentation(); },
				"Presentation",
				"Numerator");
			
			Ragtime.Presentation.Service.RegisterProvider(typeId, Ragtime.RefObject.Presentation.Provider);

			AfterStore.Add(delegate (Attachment item)
				{ Record.Update(item); },
				"Presentation",
				"Numerator");

			AfterDelete.Add(delegate (Guid @ref, Func<Attachment> getOld)
				{ Record.Update(typeId, @ref); },
				"Presentation",
				"Numerator");
		}

		public static Attachment Get(Guid @ref, bool withTableParts = false)
		{
			var result = TryGet(@ref, withTableParts);
			
			OperationError.ThrowIf(result == null, "C549B6378222.Attachment", $"Attachment не найден.Ref={@ref}");
			
			return result;
		}

		public static Attachment TryGet(Guid @ref, bool withTableParts = false)
		{
			Attachment result;

			result = Records(true, true)
				.Where(@_ => @_.Ref == @ref)
				.FirstOrDefault();

			if (result != null && withTableParts)
				result.LoadTableParts();

			return result;
		}

		public void Write()
		{
			using (var transaction = Database.Current.EnterTransaction())
			{
				Complete();
				Calculate();
				Validate();

				Store();

				transaction.Commit();
			}
		}

		public static void Write(IEnumerable<Attachment> records)
		{
			using (var transaction = Database.Current.EnterTransaction())
			{
				foreach (var record in records)
				{
					record.Complete();
					record.Calculate();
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

			if (FamilyRef.IsNullOrEmpty())
				FamilyRef = Ref;
		}

		void DoComplete()
		{
			if (Data2 == "")
			{
				Data = null;
				FileName = null;
				Size = 0;
				MimeType = null;
			}
			else if (Data2 != null)
			{
				Data = System.Convert.FromBase64String(Data2);
				Size = Data.Length;
			}

			if (OwnerRef.IsNotNullOrEmpty())
				OwnerPresentation = Ragtime.Presentation.Service.Get(OwnerTypeId, OwnerRef);
		}

		public IEnumerable<string> Calculate(IEnumerable<string> sources = null)
		{
			var result = new HashSet<string>();

			Action<IEnumerable<string>> calculatedFields = delegate(IEnumerable<string> value)
			{
				foreach (var item in value)
				{
					result.Add(item);
				}
			};

			OnCalculate.Delegate?.Invoke(this, sources, calculatedFields);

			return result;
		}

		public void Validate()
		{
			Attachment old = null;

			Func<Attachment> getOld = delegate ()
			{
				if (old == null && Ref != Guid.Empty)
				{
					using (Database.UseMarsClone())
					{
						old = TryGet(Ref);
					}
				}

				return old;
			};

			EntityDiff diff = null;

			Func<EntityDiff> getDiff = delegate ()
			{
				if (diff == null)
					diff = new Diff().Get(getOld(), this);

				return diff;
			};

			var rules = GetRuleSet(this);

			string location = "Документ" + (this.Presentation == null ? "" : ".\n(" + this.Presentation + ")");

			ApplicationError.ThrowIf(rules.Ref.Required == true && Ref.IsNullOrEmpty(), () => $"Поле 'Ссылка': значение не указано. Расположение: {location}");
			ApplicationError.ThrowIf(rules.FamilyRef.Required == true && FamilyRef.IsNullOrEmpty(), () => $"Поле 'FamilyRef': значение не указано. Расположение: {location}");
			ApplicationError.ThrowIf(rules.Presentation.Required == true && (Presentation?.Trim() ?? "") == "", () => $"Поле 'Заголовок': значение не указано. Расположение: {location}");
			ApplicationError.ThrowIf(rules.Hidden.Required == true && Hidden.IsNullOrEmpty(), () => $"Поле 'Признак скрытой записи': значение не указано. Расположение: {location}");
			ApplicationError.ThrowIf(rules.Ver.Required == true && Ver.IsNullOrEmpty(), () => $"Поле 'Ver': значение не указано. Расположение: {location}");
			ApplicationError.ThrowIf(rules.Killed.Required == true && Killed.IsNullOrEmpty(), () => $"Поле 'Удалено': значение не указано. Расположение: {location}");
			ApplicationError.ThrowIf(rules.CreateUser.Required == true && CreateUserRef.IsNullOrEmpty(), () => $"Поле 'Кто создал': значение не указано. Расположение: {location}");
			ApplicationError.ThrowIf(rules.CreateDate.Required == true && CreateDate.IsNullOrEmpty(), () => $"Поле 'Дата создания': значение не указано. Расположение: {location}");
			ApplicationError.ThrowIf(rules.ModifyUser.Required == true && ModifyUserRef.IsNullOrEmpty(), () => $"Поле 'Кто изменил': значение не указано. Расположение: {location}");
			ApplicationError.ThrowIf(rules.ModifyDate.Required == true && ModifyDate.IsNullOrEmpty(), () => $"Поле 'Дата изменения': значение не указано. Расположение: {location}");
			ApplicationError.ThrowIf(rules.LookupText.Required == true && (LookupText?.Trim() ?? "") == "", () => $"Поле 'LookupText': значение не указано. Расположение: {location}");
			ApplicationError.ThrowIf(rules.OwnerRef.Required == true && OwnerRef.IsNullOrEmpty(), () => $"Поле 'Ref документа-владельца': значение не указано. Расположение: {location}");
			ApplicationError.ThrowIf(rules.OwnerTypeId.Required == true && OwnerTypeId.IsNullOrEmpty(), () => $"Поле 'Тип документа-владельца': значение не указано. Расположение: {location}");
			ApplicationError.ThrowIf(rules.OwnerPresentation.Required == true && (OwnerPresentation?.Trim() ?? "") == "", () => $"Поле 'Документ': значение не указано. Расположение: {location}");
			ApplicationError.ThrowIf(rules.Type.Required == true && TypeRef.IsNullOrEmpty(), () => $"Поле 'Вид вложения': значение не указано. Расположение: {location}");
			ApplicationError.ThrowIf(rules.Obsolete.Required == true && Obsolete.IsNullOrEmpty(), () => $"Поле 'Устарел': значение не указано. Расположение: {location}");
			ApplicationError.ThrowIf(rules.Mandatory.Required == true && Mandatory.IsNullOrEmpty(), () => $"Поле 'Требуется': значение не указано. Расположение: {location}");
			ApplicationError.ThrowIf(rules.Draft.Required == true && Draft.IsNullOrEmpty(), () => $"Поле 'Черновик': значение не указано. Расположение: {location}");
			ApplicationError.ThrowIf(rules.FileName.Required == true && (FileName?.Trim() ?? "") == "", () => $"Поле 'Имя файла': значение не указано. Расположение: {location}");
			ApplicationError.ThrowIf(rules.Size.Required == true && Size.IsNullOrEmpty(), () => $"Поле 'Размер, байт': значение не указано. Расположение: {location}");
			ApplicationError.ThrowIf(rules.MimeType.Required == true && (MimeType?.Trim() ?? "") == "", () => $"Поле 'Тип файла': значение не указано. Расположение: {location}");
			ApplicationError.ThrowIf(rules.Description.Required == true && (Description?.Trim() ?? "") == "", () => $"Поле 'Заголовок': значение не указано. Расположение: {location}");
			ApplicationError.ThrowIf(rules.Data.Required == true && Data == null, () => $"Поле 'Содержимое файла': значение не указано. Расположение: {location}");
			ApplicationError.ThrowIf(rules.Comment.Required == true && (Comment?.Trim() ?? "") == "", () => $"Поле 'Комментарий': значение не указано. Расположение: {location}");
			ApplicationError.ThrowIf(rules.LongDescription.Required == true && (LongDescription?.Trim() ?? "") == "", () => $"Поле 'Описание': значение не указано. Расположение: {location}");

			OnValidate.Delegate?.Invoke(this, getOld, getDiff);
		}

		public void ApplyRules()
		{
			if (Ref.IsNullOrEmpty())
				Ref = DbId.New();

			if (Presentation != null && Presentation.Length > 255) Presentation = Presentation.Substring(0, 255);
			if (LookupText != null && LookupText.Length > 1000) LookupText = LookupText.Substring(0, 1000);

			OnApplyRules.Delegate?.Invoke(this);
		}

		public class Diff
		{
			public EntityDiff Get(Attachment a, Attachment b)
			{
				CompareAttachment(a, b);

				return _Result.Build();
			}

			bool CompareAttachment(Attachment a, Attachment b)
			{
				bool modified = false;
				if (a == null || b == null) return _Result.Set(Attachment.Metadata, a != b);

				modified |= _Result.Set(Attachment.Metadata.Fields.GetGetter(nameof(Attachment.Ref)), a.Ref != b.Ref);
				modified |= _Result.Set(Attachment.Metadata.Fields.GetGetter(nameof(Attachment.FamilyRef)), a.FamilyRef != b.FamilyRef);
				modified |= _Result.Set(Attachment.Metadata.Fields.GetGetter(nameof(Attachment.Presentation)), a.Presentation != b.Presentation);
				modified |= _Result.Set(Attachment.Metadata.Fields.GetGetter(nameof(Attachment.Hidden)), a.Hidden != b.Hidden);
				modified |= _Result.Set(Attachment.Metadata.Fields.GetGetter(nameof(Attachment.Ver)), a.Ver != b.Ver);
				modified |= _Result.Set(Attachment.Metadata.Fields.GetGetter(nameof(Attachment.Killed)), a.Killed != b.Killed);
				modified |= _Result.Set(Attachment.Metadata.Fields.GetGetter(nameof(Attachment.CreateUserRef)), a.CreateUserRef != b.CreateUserRef);
				modified |= _Result.Set(Attachment.Metadata.Fields.GetGetter(nameof(Attachment.CreateDate)), a.CreateDate != b.CreateDate);
				modified |= _Result.Set(Attachment.Metadata.Fields.GetGetter(nameof(Attachment.ModifyUserRef)), a.ModifyUserRef != b.ModifyUserRef);
				modified |= _Result.Set(Attachment.Metadata.Fields.GetGetter(nameof(Attachment.ModifyDate)), a.ModifyDate != b.ModifyDate);
				modified |= _Result.Set(Attachment.Metadata.Fields.GetGetter(nameof(Attachment.LookupText)), a.LookupText != b.LookupText);
				modified |= _Result.Set(Attachment.Metadata.Fields.GetGetter(nameof(Attachment.OwnerRef)), a.OwnerRef != b.OwnerRef);
				modified |= _Result.Set(Attachment.Metadata.Fields.GetGetter(nameof(Attachment.OwnerTypeId)), a.OwnerTypeId != b.OwnerTypeId);
				modified |= _Result.Set(Attachment.Metadata.Fields.GetGetter(nameof(Attachment.OwnerPresentation)), a.OwnerPresentation != b.OwnerPresentation);
				modified |= _Result.Set(Attachment.Metadata.Fields.GetGetter(nameof(Attachment.TypeRef)), a.TypeRef != b.TypeRef);
				modified |= _Result.Set(Attachment.Metadata.Fields.GetGetter(nameof(Attachment.Obsolete)), a.Obsolete != b.Obsolete);
				modified |= _Result.Set(Attachment.Metadata.Fields.GetGetter(nameof(Attachment.Mandatory)), a.Mandatory != b.Mandatory);
				modified |= _Result.Set(Attachment.Metadata.Fields.GetGetter(nameof(Attachment.Draft)), a.Draft != b.Draft);
				modified |= _Result.Set(Attachment.Metadata.Fields.GetGetter(nameof(Attachment.FileName)), a.FileName != b.FileName);
				modified |= _Result.Set(Attachment.Metadata.Fields.GetGetter(nameof(Attachment.Size)), a.Size != b.Size);
				modified |= _Result.Set(Attachment.Metadata.Fields.GetGetter(nameof(Attachment.MimeType)), a.MimeType != b.MimeType);
				modified |= _Result.Set(Attachment.Metadata.Fields.GetGetter(nameof(Attachment.Description)), a.Description != b.Description);
				modified |= _Result.Set(Attachment.Metadata.Fields.GetGetter(nameof(Attachment.Data)), (a.Data != b.Data) && !((a.Data != null) && (b.Data != null) && a.Data.SequenceEqual(b.Data)));
				modified |= _Result.Set(Attachment.Metadata.Fields.GetGetter(nameof(Attachment.Comment)), a.Comment != b.Comment);
				modified |= _Result.Set(Attachment.Metadata.Fields.GetGetter(nameof(Attachment.LongDescription)), a.LongDescription != b.LongDescription);

				return modified;
			}

			bool CompareAttachment(IReadOnlyList<Attachment> a, IReadOnlyList<Attachment> b)
			{
				bool modified = false;

				if (object.ReferenceEquals(a, b))
					modified = false;
				else if ((a == null) || (b == null))
					modified = true;
				else if (a.Count != b.Count)
					modified = true;
				else for (int i = 0; i < a.Count; i++)
				{
					if (CompareAttachment(a[i], b[i]))
					{
						modified = true;
						break;
					}
				}

				return _Result.Set(Attachment.Metadata, modified);
			}

			EntityDiff.Builder _Result = new EntityDiff.Builder();
		}

		/// <summary>
		/// Событие возникает перед созданием дубликата объекта. Не используется при копировании формы
		/// </summary>
		public static Event<EntityEventHandler<Attachment>> BeforeMakeNew = new Event<EntityEventHandler<Attachment>>();

		/// <summary>
		/// Событие возникает при создании нового объекта или создании дубликата объекта
		/// </summary>
		public static Event<NewEventHandler<Guid, Attachment>> OnMakeNew = new Event<NewEventHandler<Guid, Attachment>>();

		/// <summary>
		/// Событие возникает при создании объекта и загрузке из базы данных
		/// </summary>
		public static Event<EntityEventHandler<Attachment>> OnComplete = new Event<EntityEventHandler<Attachment>>();

		/// <summary>
		/// Событие возникает при создании нового объекта и при записи в базу
		/// </summary>
		public static Event<CalculationEventHandler<Attachment>> OnCalculate = new Event<CalculationEventHandler<Attachment>>();

		/// <summary>
		/// Событие возникает при необходимости проверки записываемого объекта
		/// </summary>
		public static Event<ValidateEventHandler<Attachment>> OnValidate = new Event<ValidateEventHandler<Attachment>>();

		/// <summary>
		/// Событие возникает при создании объекта и записи объекта в базу
		/// </summary>
		public static Event<EntityEventHandler<Attachment>> OnApplyRules = new Event<EntityEventHandler<Attachment>>();

		/// <summary>
		/// Событие возникает перед записью объекта в базу данных
		/// </summary>
		public static Event<EntityEventHandler<Attachment>> BeforeStore = new Event<EntityEventHandler<Attachment>>();

		/// <summary>
		/// Событие возникает после записи объекта в базу данных
		/// </summary>
		public static Event<EntityEventHandler<Attachment>> AfterStore = new Event<EntityEventHandler<Attachment>>();

		/// <summary>
		/// Событие возникает перед окончательным удалением объекта из базы данных
		/// </summary>
		public static Event<DeleteEventHandler<Guid, Attachment>> BeforeDelete = new Event<DeleteEventHandler<Guid, Attachment>>();

		/// <summary>
		/// Событие возникает после окончательного удаления объекта из базы
		/// </summary>
		public static Event<DeleteEventHandler<Guid, Attachment>> AfterDelete = new Event<DeleteEventHandler<Guid, Attachment>>();

		/// <summary>
		/// Событие возникает перед установкой флага "Удалено" объекта
		/// </summary>
		public static Event<EntityEventHandler<Attachment>> BeforeKill = new Event<EntityEventHandler<Attachment>>();

		/// <summary>
		/// Событие возникает после установки флага "Удалено" объекта
		/// </summary>
		public static Event<EntityEventHandler<Attachment>> AfterKill = new Event<EntityEventHandler<Attachment>>();

		/// <summary>
		/// Событие возникает перед снятием флага "Удалено" объекта
		/// </summary>
		public static Event<EntityEventHandler<Attachment>> BeforeRevive = new Event<EntityEventHandler<Attachment>>();

		/// <summary>
		/// Событие возникает после снятия флага "Удалено" объекта
		/// </summary>
		public static Event<EntityEventHandler<Attachment>> AfterRevive = new Event<EntityEventHandler<Attachment>>();
		public void Store()
		{
			using (var transaction = Ragtime.Data.Database.Current.EnterTransaction())
			{
				ΞPreStore();

				BeforeStore.Delegate?.Invoke(this);

				Database.InsertOrReplace(this);

				this.WriteLog();

				AfterStore.Delegate?.Invoke(this);

				transaction.Commit();
			}
			Signal.Notify(Metadata.Id, FamilyRef, Ver);
		}

		public static void Store(IEnumerable<Attachment> records)
		{
			using (var transaction = Ragtime.Data.Database.Current.EnterTransaction())
			{
				foreach (var record in records)
				{
					record.ΞPreStore();

					BeforeStore.Delegate?.Invoke(record);
				}

				Database.Merge(records, 0);

				WriteLog(records);

				foreach (var record in records)
				{
					AfterStore.Delegate?.Invoke(record);
				}

				transaction.Commit();
			}
			foreach (var record in records)
				Signal.Notify(Metadata.Id, record.FamilyRef, record.Ver);
		}

		void ΞPreStore()
		{
			string location = "Документ" + (this.Presentation == null ? "" : ".\n(" + this.Presentation + ")");

			if (Presentation != null && Presentation.Length > 255) Presentation = Presentation.Substring(0, 255);
			if (LookupText != null && LookupText.Length > 1000) LookupText = LookupText.Substring(0, 1000);
			ApplicationError.ThrowIf(OwnerPresentation != null && OwnerPresentation.Length > 500, () => $"Поле 'Документ' слишком длинное. Расположение: {location}");
			ApplicationError.ThrowIf(FileName != null && FileName.Length > 255, () => $"Поле 'Имя файла' слишком длинное. Расположение: {location}");
			ApplicationError.ThrowIf(MimeType != null && MimeType.Length > 200, () => $"Поле 'Тип файла' слишком длинное. Расположение: {location}");
			ApplicationError.ThrowIf(Description != null && Description.Length > 255, () => $"Поле 'Заголовок' слишком длинное. Расположение: {location}");
			ApplicationError.ThrowIf(Comment != null && Comment.Length > 4000, () => $"Поле 'Комментарий' слишком длинное. Расположение: {location}");
		}

		public static void Delete(Guid @ref)
		{
			Attachment old;

			using (Database.UseMarsClone())
			{
				old = TryGet(@ref);
			}

			Delete(@ref, delegate () { return old; });
		}

		static void Delete(Guid @ref, Func<Attachment> getOld)
		{
			using (var transaction = Ragtime.Data.Database.Current.EnterTransaction())
			{
				BeforeDelete.Delegate?.Invoke(@ref, getOld);

				_Delete(@ref);

				AfterDelete.Delegate?.Invoke(@ref, getOld);

				transaction.Commit();
			}
		}

		static void _Delete(Guid @ref)
		{
			(from rec in Table() where rec.Ref == @ref select rec).Delete();
		}

		void IRefObject._Delete()
		{
			_Delete(this.Ref);
		}

		public void Delete()
		{
			Attachment.Delete(this.Ref, delegate () { return this; });
		}

		public void Kill()
		{
			using (var transaction = Ragtime.Data.Database.Current.EnterTransaction())
			{
				BeforeKill.Delegate?.Invoke(this);

				Killed = true;

				this.Store();

				AfterKill.Delegate?.Invoke(this);

				transaction.Commit();
			}
		}

		public void Revive()
		{
			OperationError.ThrowIf(!Killed, "407823092DCC", "Запись не помечена как удаленная");

			using (var transaction = Database.Current.EnterTransaction())
			{
				BeforeRevive.Delegate?.Invoke(this);

				Killed = false;

				this.Write();

				AfterRevive.Delegate?.Invoke(this);

				transaction.Commit();
			}
		}

		public void Present()
		{
		}

		public void WriteLog() {
			Ragtime.RefObject.Log.CodeHelper.WriteLog(this);
		}

		public static void WriteLog(IEnumerable<Attachment> records) {
		  Ragtime.RefObject.Log.CodeHelper.WriteLog(records, Metadata);
		}

		public void AddLog(Ragtime.Log logRecord) {
			Ragtime.RefObject.Log.CodeHelper.AddLog(this, logRecord);
		}

		public Ragtime.Log AddLog(Action<Ragtime.Log> init) {
			return Ragtime.RefObject.Log.CodeHelper.AddLog(this, init);
		}

		public Ragtime.Log[] GetLog(string op = null) {
			return Ragtime.RefObject.Log.CodeHelper.GetLog(this, op);
		}

		Guid IReferencable.TypeId
		{
			get { return GetMetadata().Id; }
		}

		public IEnumerable<object> GetTablePart(string name)
		{
			throw new OperationError("18E98E730B62", $"Табличная часть не найдена: {name}");
		}

		public void RemoveEmptyLinesFromTableParts()
		{
		}

		public void LoadTableParts()
		{
		}

		public void LinkTableParts(bool finalize)
		{
		}

		/// <summary>
		/// Инициализация API
		/// </summary>
		[Init]
		static void ΞApiInitΞ()
		{
			Ragtime.Ref<Attachment>.Initialize();
			Ragtime.Array<Ragtime.Ref<Attachment>>.Initialize();

			OnDeserialized += a => a.LinkTableParts(true);
		}
		[OnDeserialized]
		private void ΞOnDeserializedΞ(StreamingContext context)
		{
			Attachment.OnDeserialized?.Invoke(this);
		}

		/// <summary>
		/// Ограничения доступа по умолчанию
		/// </summary>
		public static UnsecuredGuard Guard { get {
			return new UnsecuredGuard();
		} }

		Security.IGuard IRefObject.Guard { get { return Attachment.Guard; } }

		/// <summary>
		/// Запись с выставленными разрешениями на чтение
		/// </summary>
		public static IQueryable<Attachment> PermittedRecords(bool withKilled) {
			return Records(withKilled);
		}

		public static IQueryable<Attachment> PermittedRecords()
		{
			return PermittedRecords(false);
		}

		/// <summary>
		/// Инициализация механизма истории
		/// </summary>
		[Init]
		public static void ΞHistoryInitΞ() {

		  BeforeKill += a => a.AddLog(Ragtime.RefObject.Log.Killed());
		  BeforeRevive += a => a.AddLog(Ragtime.RefObject.Log.Revived());

			OnMakeNew += delegate (Attachment item, Guid sourceRef)
			{
				item.CreateUserRef = Guid.Empty;
				item.CreateDate = default(DateTimeOffset);
				item.ModifyUserRef = Guid.Empty;
				item.ModifyDate = default(DateTimeOffset);
			};
			
			OnComplete += delegate (Attachment item)
			{
				if (item.Ref.IsNullOrEmpty())
				{
					item.CreateUserRef = User.Current.Ref;
					item.CreateDate = DateUtils.ClientNow;
				}
				item.ModifyUserRef = User.Current.Ref;
				item.ModifyDate = DateUtils.ClientNow;
			};

		}

		bool IRefObject.IsFolder
		{
			get {
				return false;
			}
			set {
			}
		}

		/// <summary>
		/// Процедура заполнения поля LookupText значеним нормализованным для библиотеки полнотекстового поиска
		/// </summary>
		public void GenerateLookupText() {
			var lookup = new FullTextBuilder();
			lookup.Add(this.Presentation, false);			
			this.LookupText = lookup.Build();
		}

		/// <summary>
		/// Инициализация механизма полнотекстового поиска
		/// </summary>
		[Init]
		public static void ΞFullTextLookupInitΞ() {

			//Генерация lookup
			OnMakeNew.Add(delegate(Attachment item, Guid sourceRef)
				{ item.LookupText = null; }, 
				"FullText",
				"Presentation");
			OnComplete.Add(delegate(Attachment item) {
				item.GenerateLookupText();
			},
				"FullText",
				"Presentation");			
		}
		/// <summary>
		/// Запрос аддона
		/// </summary>
		/// <typeparam name="T">Запрашиваемый аддон</typeparam>
		/// <param name="create">Признак создания аддона, если он не присутствует</param>
		/// <returns>Решение или null</returns>
		public T GetTrait<T>(bool create = false) where T : ITrait {
			return ΞTraits.Get<T>(this, create);
		}

		/// <summary>
		/// Запрос всех реализованных аддонов
		/// </summary>
		/// <returns>Список аддонов</returns>
		public IEnumerable<ITrait> GetTraits() {
			return ΞTraits.GetActive(this);
		}

		/// <summary>
		/// Запись аддона
		/// </summary>
		/// <typeparam name="T">Записываемый аддон</typeparam>
		/// <param name="value">Значение</param>
		public void SetTrait<T>(T value) where T : ITrait {
			ΞTraits.Set(this, value);
		}

		/// <summary>
		/// Удаление аддона
		/// </summary>
		/// <typeparam name="T">Удаляемый аддон</typeparam>
		public void RemoveTrait<T>() {
			ΞTraits.Remove<T>();
		}

		ref Traits IRefObject.Traits { get { return ref this.ΞTraits; } }

		/// <summary>
		/// Подключение внешнего обработчика запроса аддона.
		/// </summary>
		/// <typeparam name="T">Тип запрашиваемого аддона</typeparam>
		/// <param name="handler">Обработчик запроса</param>
		public static void OnQueryTrait<T>(Func<Attachment, T> handler) where T : ITrait {
			Traits.SetQueryTraitHandle(typeof(Attachment), typeof(T), a => handler(a as Attachment));
		}

		/// <summary>
		/// Инициализация механизма расширения типов за счет аддонов
		/// </summary>
		[Init]
		public static void ΞTraitsInitΞ() {
			var type = typeof(Attachment);
			if (!Trait.Exists(type)) return;
			
			BeforeMakeNew += owner => { owner.ΞTraits.GetAll(owner, true); };
			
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

		/// <summary>
		/// Расширения объекта
		/// </summary>
		public static IEnumerable<IRefObject> GetSlaves(Guid masterTypeId, Guid masterRef)
		{
			return null;
		}

		/// <summary>
		/// Ссылки расширений объекта
		/// </summary>
		public static Guid[] GetSlaveRefs(Guid masterTypeId, Guid masterRef)
		{
			return null;
		}


		/// <summary>
		/// Возвращает мастер-объект
		/// </summary>
		/// <param name="ref">Ссылка расширения</param>
		/// <returns>Типизированная ссылка на мастер-объект</returns>
		public static TypedRef GetMaster(Guid @ref)
		{
			return new TypedRef();
		}

		/// <summary>
		/// Инициализация механизма расширения типов за счет послелователей
		/// </summary>
		[Init]
		static void ΞSlavesInitΞ() {

			AfterStore.Add(delegate (Attachment item) {
				if (item.GetHasValue(1))
					Ragtime.RefObject.Slaves.CodeHelper.StoreSlaves(item.Slaves, item.Ref);
			});
			
			AfterDelete.Add(delegate (Guid @ref, Func<Attachment> getOld) {
				Ragtime.RefObject.Slaves.CodeHelper.DeleteSlaves<Attachment>(Metadata.Id, @ref);
			});

			AfterKill.Add(delegate (Attachment item)
				{
					Ragtime.RefObject.Slaves.CodeHelper.KillSlaves<Attachment>(Attachment.Metadata.Id, item.Ref);
					
					item.ΞSlaves = null;
					item.SetHasValue(1, false);
				});

			AfterRevive.Add(delegate (Attachment item)
				{
					Ragtime.RefObject.Slaves.CodeHelper.ReviveSlaves<Attachment>(Attachment.Metadata.Id, item.Ref);
					
					item.ΞSlaves = null;
					item.SetHasValue(1, false);
				});

			BeforeMakeNew.Add(delegate (Attachment item) {
				item.Slaves = item.Slaves;
			});
			
			OnMakeNew.Add(delegate (Attachment owner, Guid sourceRef)
			{
				foreach (var item in owner.Slaves)
					item.MakeNew();
			});
		}

		public static Event<StoreSlaveEventHandler<Guid>> AfterStoreSlave = new Event<StoreSlaveEventHandler<Guid>>();

		IMetadataObject IExportable.Metadata { get { return Metadata; } }

		/// <summary>
		/// Ключ записи для доступа к ней во внешней системе
		/// </summary>
		/// <returns></returns>
		string IExportable.GetKey() {
			return $"{Metadata.FullName}[{Ref}]";
		}

		string IExportable.Title
		{
			get { return Metadata.Ui.Caption + " - " + this.Presentation; }
		}

		/// <summary>
		/// Проверка пригодности записи к экспорту
		/// </summary>
		void IExportable.Validate() {
			ImportExport.CodeHelper.ExportValidate(this);
		}

		IEnumerable<IExportable> IExportable.GetSlaves()
		{
			return Slaves.Cast<IExportable>();
		}

		string IImportable.GetKey()
		{
			return $"{Metadata.FullName}[{Ref}]";
		}

		string IImportable.Title {
			get { return Metadata.Ui.Caption + " - " + this.Presentation; }
		}

		bool IImportable.Prepare(JObject data)
		{
			return ImportExport.CodeHelper.ImportPrepare(this, data);
		}

		void IImportable.Write()
		{
			this.Write();
		}

		void IImportable.Delete(JObject data)
		{
			ImportExport.CodeHelper.ImportDelete(this, data);
		}

		[Metadata.Metadata(typeof(Attachment), "Parameters", true)]
		public class Parameters : Ragtime.Data.Parameters
		{
			public static Metadata.Parameter.Collection Metadata
			{
				get
				{
					return Attachment.Metadata.Parameters;
				}
			}

			public Boolean WithKilled { get; set; }

			public static Metadata.Parameter WithKilledMetadata
			{
				get
				{
					return Parameters.Metadata.Get("WithKilled");
				}
			}

			public override void Complete()
			{
				if (!HasValue("WithKilled")) WithKilled = false;
			}

			public override void Validate()
			{
				ValidateRequired(Metadata);
			}

			public TableViewer.TableFilter GetFilter<T>()
			{
				return GetFilter<T>(Metadata);
			}
		}

		[System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
		public class RuleSet : ViewModel.IRuleSet
		{
			public ViewModel.FieldState Ref = new ViewModel.FieldState()
			{ ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };

			public ViewModel.FieldState FamilyRef = new ViewModel.FieldState()
			{ ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };

			public ViewModel.FieldState Presentation = new ViewModel.FieldState()
			{ ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };

			public ViewModel.FieldState Hidden = new ViewModel.FieldState()
			{ ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };

			public ViewModel.FieldState Log = new ViewModel.FieldState()
			{ ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };

			[JsonIgnore]
			public ViewModel.FieldState Slaves = new ViewModel.FieldState()
			{ ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };

			public ViewModel.FieldState Ver = new ViewModel.FieldState()
			{ ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };

			public ViewModel.FieldState Killed = new ViewModel.FieldState()
			{ ReadOnly = true, Hidden = true, Required = false, Recommended = false, Disabled = false };

			public ViewModel.FieldState CreateUser = new ViewModel.FieldState()
			{ ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };

			public ViewModel.FieldState CreateDate = new ViewModel.FieldState()
			{ ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };

			public ViewModel.FieldState ModifyUser = new ViewModel.FieldState()
			{ ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };

			public ViewModel.FieldState ModifyDate = new ViewModel.FieldState()
			{ ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };

			[JsonIgnore]
			public ViewModel.FieldState LookupText = new ViewModel.FieldState()
			{ ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };

			public ViewModel.FieldState OwnerRef = new ViewModel.FieldState()
			{ ReadOnly = false, Hidden = true, Required = true, Recommended = true, Disabled = false };

			public ViewModel.FieldState OwnerTypeId = new ViewModel.FieldState()
			{ ReadOnly = false, Hidden = true, Required = true, Recommended = true, Disabled = false };

			public ViewModel.FieldState OwnerPresentation = new ViewModel.FieldState()
			{ ReadOnly = true, Hidden = false, Required = true, Recommended = true, Disabled = false };

			public ViewModel.FieldState Type = new ViewModel.FieldState()
			{ ReadOnly = false, Hidden = false, Required = true, Recommended = true, Disabled = false };

			public ViewModel.FieldState Obsolete = new ViewModel.FieldState()
			{ ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };

			public ViewModel.FieldState Mandatory = new ViewModel.FieldState()
			{ ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };

			public ViewModel.FieldState Draft = new ViewModel.FieldState()
			{ ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };

			public ViewModel.FieldState FileName = new ViewModel.FieldState()
			{ ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };

			public ViewModel.FieldState Size = new ViewModel.FieldState()
			{ ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };

			public ViewModel.FieldState MimeType = new ViewModel.FieldState()
			{ ReadOnly = true, Hidden = true, Required = false, Recommended = false, Disabled = false };

			public ViewModel.FieldState Description = new ViewModel.FieldState()
			{ ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };

			[JsonIgnore]
			public ViewModel.FieldState Data = new ViewModel.FieldState()
			{ ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };

			public ViewModel.FieldState Data2 = new ViewModel.FieldState()
			{ ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };

			public ViewModel.FieldState Comment = new ViewModel.FieldState()
			{ ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };

			public ViewModel.FieldState LongDescription = new ViewModel.FieldState()
			{ ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };


			public readonly Dictionary<Guid, ViewModel.IRuleSet> Traits = new Dictionary<Guid, ViewModel.IRuleSet>();

			public void ForEach(Action<ViewModel.FieldState> action)
			{
				if (action == null) return;
				action(this.Ref);
				action(this.FamilyRef);
				action(this.Presentation);
				action(this.Hidden);
				action(this.Log);
				action(this.Ver);
				action(this.Killed);
				action(this.CreateUser);
				action(this.CreateDate);
				action(this.ModifyUser);
				action(this.ModifyDate);
				action(this.OwnerRef);
				action(this.OwnerTypeId);
				action(this.OwnerPresentation);
				action(this.Type);
				action(this.Obsolete);
				action(this.Mandatory);
				action(this.Draft);
				action(this.FileName);
				action(this.Size);
				action(this.MimeType);
				action(this.Description);
				action(this.Data2);
				action(this.Comment);
				action(this.LongDescription);
				foreach (var trait in Traits.Values)
					trait.ForEach(action);
			}

			public void ReadOnly() => ForEach(a => a.ReadOnly = true);
			public void TurnRecommendedIntoRequired() => ForEach(a => { if (a.Recommended == true) a.Required = true; });
		}
	}
}
