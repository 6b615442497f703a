using System;
using System.Linq;
using LinqToDB;
using LinqToDB.Mapping;
using Ragtime.Data;
using Ragtime.Security;

namespace Ragtime.SignSheet
{
	/// <summary>
	/// Настройка сбора подписей: for a document type and the transition a sheet gathers signatures
	/// for (its Code, which a state model transition names in its SignGathering), who takes which
	/// part, how many days each has, and which transition of the document runs when the sheet is
	/// accepted, rejected or revoked.
	/// </summary>
	/// <remarks>
	/// The metadata attribute holds this declaration, gzip-compressed and Base64-encoded:
	/// <code>
	/// <RefObject Id="f4aa85ff-384a-4338-b0a5-fcb3b17a06e9" Namespace="Ragtime.SignSheet" Name="SignGathering" Storage.Name="Ragtime_SignSheet_Gathering" UseFulltextLookup="false">
	///   <Ui Caption="Сбор подписей" CaptionPlural="Настройка сбора подписей" />
	///   <Field Name="Code" Ui.Caption="Код" Type="string" Storage.Size="50" Rules.IfEmpty="Error" />
	///   <Field Name="Name" Ui.Caption="Наименование" Type="string" Storage.Size="255" />
	///   <Field Name="DocumentTypeId" Ui.Caption="Тип документа" Type="Guid" />
	///   <Field Name="AcceptTransitionName" Ui.Caption="Переход при подписании" Type="string" Storage.Size="50" />
	///   <Field Name="RejectTransitionName" Ui.Caption="Переход при отказе" Type="string" Storage.Size="50" />
	///   <Field Name="RevokeTransitionName" Ui.Caption="Переход при отзыве" Type="string" Storage.Size="50" />
	///   <Field Name="Days" Ui.Caption="Дней на ответ" Type="int" />
	///   <TablePart Name="Participant" Ui.Caption="Участники">
	///     <Field Name="Action" Ui.Caption="Действие" Type="Ragtime.SignSheet.SignAction" />
	///     <Field Name="RoleRef" Ui.Caption="Роль" RefTo="Ragtime.SignSheet.SignRole" />
	///     <Field Name="SignParticipantRef" Ui.Caption="Участник" RefTo="Ragtime.SignSheet.SignParticipant" />
	///     <Field Name="Position" Ui.Caption="Должность" Type="string" Storage.Size="255" />
	///   </TablePart>
	/// </RefObject>
	/// </code>
	/// </remarks>
	[Metadata.Metadata("H4sIAAAAAAACA51US2/aQBC+51esfOfRAi2VAKnKS0hVi4Cco7UZk22M17LXVekpoap6aI49Var6+gM0Kg2hDfkLu/+oszZQwE6puNj7mPm+mW9mp9IE+5n5HCxB6p2qYRcpLZdsO1MoF2mmWCiUM2aeljK2ZRbMew9p/gE8MshT2oPAoxZUjSbtCtaDbIt13dYJgIhvq4Y+OKTiBHzmdg3SEtynXcjGlzOv44XX8ZLpUQAHoeMIeCmecH4aehgWdQIwajuEVI4Y2aWeYNytGvKL/C6n6ozIWzmVP/A7VudyJK+NuU3DCX3qoOVHOVTnaqDO0PBaTuSQoGXkjMukey7iOmDgdGb57PIOYGws+5f9g/YySLvv4X0gVhNtsVd4WsobpBk6EGTr9n7PE/2qse/73E9j0N81BoxajuVvjOkGuS5xd4P70b8575dKafB73Ap74ArtWu+sEX1F2FuCGkzlRL2OGdVADudMhyHrpIE+tizwRNunbsA0VEoOn+QIRR6pN1otlBo341XF46zGm5VM8jdBt+4W/FPMDrtAXm1S8y7eF/wUtuS9Uu+wllvx7tF+sMbzHtXDniX4G8b4iK0Gc3TmijlQm5oONKgvZmB6ySzmUW2ygvlNvY3fS1SZCdZGAyRqr60T0WAskeflcqcmxkS0miPkUtCb3AGcTWvwn1HMX+oCHxXYbX4XrvZNR9W3S2knCdYy30C0omAaX4PH/ZFQCdOQP/WrjqbSxX+/6NyiiLWdSm4xvGt/AG2yNhLIBQAA", true)]
	[Metadata.MetadataLocation("Ragtime.SignSheet", "Ragtime.SignSheet.SignGathering", "Ragtime.SignSheet.SignGathering")]
	[Metadata.MetadataItem(typeof(SignGathering), "f4aa85ff-384a-4338-b0a5-fcb3b17a06e9", "")]
	[Table("Ragtime_SignSheet_Gathering", IsColumnAttributeRequired = true)]
	public class SignGathering
	{
		[Column("Ref", CanBeNull = false, DataType = DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0), ColumnDeclaration(Name = "Ref", DataType = DataType.Guid)]
		public Guid Ref { get; set; }

		[Column("FamilyRef", CanBeNull = false, DataType = DataType.Guid), ColumnDeclaration(Name = "FamilyRef", DataType = DataType.Guid)]
		public Guid FamilyRef { get; set; }

		[Column("Presentation", CanBeNull = true, DataType = DataType.NVarChar), ColumnDeclaration(Name = "Presentation", DataType = DataType.NVarChar, Length = 255, Null = true)]
		public string Presentation { get; set; }

		[Column("Hidden", CanBeNull = false, DataType = DataType.Boolean), ColumnDeclaration(Name = "Hidden", DataType = DataType.Boolean)]
		public bool Hidden { get; set; }

		[Column("Ver", CanBeNull = false, DataType = DataType.Guid), ColumnDeclaration(Name = "Ver", DataType = DataType.Guid)]
		public Guid Ver { get; set; }

		[Column("Killed", CanBeNull = false, DataType = DataType.Boolean), ColumnDeclaration(Name = "Killed", DataType = DataType.Boolean)]
		public bool Killed { get; set; }

		[Column("LabelThumbprint", CanBeNull = false, DataType = DataType.Guid), ColumnDeclaration(Name = "LabelThumbprint", DataType = DataType.Guid)]
		public Guid LabelThumbprint { get; set; }

		[Column("Code", CanBeNull = true, DataType = DataType.NVarChar), ColumnDeclaration(Name = "Code", DataType = DataType.NVarChar, Length = 50, Null = true)]
		public string Code { get; set; }

		[Column("Name", CanBeNull = true, DataType = DataType.NVarChar), ColumnDeclaration(Name = "Name", DataType = DataType.NVarChar, Length = 255, Null = true)]
		public string Name { get; set; }

		[Column("DocumentTypeId", CanBeNull = false, DataType = DataType.Guid), ColumnDeclaration(Name = "DocumentTypeId", DataType = DataType.Guid)]
		public Guid DocumentTypeId { get; set; }

		[Column("AcceptTransitionName", CanBeNull = true, DataType = DataType.NVarChar), ColumnDeclaration(Name = "AcceptTransitionName", DataType = DataType.NVarChar, Length = 50, Null = true)]
		public string AcceptTransitionName { get; set; }

		[Column("RejectTransitionName", CanBeNull = true, DataType = DataType.NVarChar), ColumnDeclaration(Name = "RejectTransitionName", DataType = DataType.NVarChar, Length = 50, Null = true)]
		public string RejectTransitionName { get; set; }

		[Column("RevokeTransitionName", CanBeNull = true, DataType = DataType.NVarChar), ColumnDeclaration(Name = "RevokeTransitionName", DataType = DataType.NVarChar, Length = 50, Null = true)]
		public string RevokeTransitionName { get; set; }

		[Column("Days", CanBeNull = false, DataType = DataType.Int32), ColumnDeclaration(Name = "Days", DataType = DataType.Int32)]
		public int Days { get; set; }

		[Metadata.Metadata(typeof(SignGathering), "Parameters", true)]
		public class Parameters : Ragtime.Data.Parameters
		{
			public bool WithKilled { get; set; }

			public override void Complete()
			{
				if (!HasValue("WithKilled")) WithKilled = false;
			}

			public override void Validate()
			{
				ValidateRequired(Metadata.Cataloque.GetItem<Metadata.RefObject>(typeof(SignGathering), true).Parameters);
			}
		}

		public static IQueryable<SignGathering> ApplyParameters(IQueryable<SignGathering> data, Parameters parameters)
		{
			parameters.Complete();
			parameters.Validate();
			return parameters.WithKilled ? data : data.Where(_ => !_.Killed);
		}

		/// <summary>
		/// Every gathering, killed ones too (ApplyParameters leaves them out); the settings need the view permission.
		/// </summary>
		public static IQueryable<SignGathering> PermittedRecords()
		{
			new SignGatheringGuard().CheckPermission(new ViewAction());
			return Database.GetTable<SignGathering>();
		}

		/// <summary>
		/// The live gathering with the code; one for the document type wins over one for any type (empty DocumentTypeId).
		/// Read without the settings' permission: the users who run the sheets need it.
		/// </summary>
		static SignGathering Find(string id, Guid documentTypeId = default(Guid)) =>
			Database.GetTable<SignGathering>().Where(_ => !_.Killed && _.Code == id && (documentTypeId == Guid.Empty || _.DocumentTypeId == documentTypeId || _.DocumentTypeId == Guid.Empty))
				.OrderByDescending(_ => _.DocumentTypeId == documentTypeId).FirstOrDefault();

		public static string GetAcceptTransitionName(string id) => Find(id)?.AcceptTransitionName;

		public static string GetRejectTransitionName(string id) => Find(id)?.RejectTransitionName;

		public static string GetRevokeTransitionName(string id) => Find(id)?.RevokeTransitionName;

		/// <summary>
		/// Makes the document's sign sheet for the gathering named by the id and starts it (InProcess, the first
		/// participants mailed). A row with a role and no participant brings in every active participant of the role.
		/// </summary>
		public static SignSheet Start(string id, RefObject.IRefObject document)
		{
			var type = document.GetMetadata();
			var gathering = Find(id, type.Id);
			ApplicationError.ThrowIf(gathering == null, $"Сбор подписей '{id}' не настроен для документов типа '{type.Ui.Caption}'");
			var sheet = new SignSheet();
			sheet.MakeNew();
			sheet.DocDate = DateTime.Now.Date;
			sheet.DocumentTypeId = type.Id;
			sheet.DocumentTypeCaption = type.Ui.Caption;
			sheet.TransitionName = gathering.Code;
			sheet.TransitionCaption = gathering.Name ?? gathering.Code;
			sheet.DocumentRef = document.Ref;
			sheet.DocumentPresentation = document.Presentation;
			sheet.DatePreControlPlan = sheet.DateEndorsementPlan = sheet.DateApprovalPlan = sheet.DocDate.AddDays(gathering.Days);
			foreach (var row in Database.GetTable<Participant>().Where(_ => _.OwnerRef == gathering.Ref).OrderBy(_ => _.N).ToArray())
				foreach (var participantRef in row.SignParticipantRef != Guid.Empty ? new[] { row.SignParticipantRef }
					: SignParticipant.Records().Where(_ => _.RoleRef == row.RoleRef && !_.Disabled).Select(_ => _.Ref).ToArray())
					sheet.Nodes.Add(new SignSheet.Node { Action = row.Action, RoleRef = row.RoleRef, ParticipantRef = participantRef, Position = row.Position });
			sheet.Write();
			sheet.ExecuteStartTransition();
			return sheet;
		}

		/// <summary>
		/// Who takes which part in the gathering
		/// </summary>
		[Metadata.Metadata(typeof(SignGathering), "TableParts[Participant]", false)]
		[Metadata.MetadataLocation("Ragtime.SignSheet", "Ragtime.SignSheet.SignGathering", "Ragtime.SignSheet.SignGathering")]
		[Metadata.MetadataItem(typeof(SignGathering), "3098f7af-5414-c33b-bf6b-c3aed6bdb2a7", "TableParts[Participant]")]
		[Table("Ragtime_SignSheet_Gathering_Participant", IsColumnAttributeRequired = true)]
		public class Participant
		{
			[Column("OwnerRef", CanBeNull = false, DataType = DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0), ColumnDeclaration(Name = "OwnerRef", DataType = DataType.Guid)]
			public Guid OwnerRef { get; set; }

			[Association(ThisKey = "OwnerRef", OtherKey = "Ref", CanBeNull = true)]
			public SignGathering Owner { get; set; }

			[Column("N", CanBeNull = false, DataType = DataType.Int32, IsPrimaryKey = true, PrimaryKeyOrder = 1), ColumnDeclaration(Name = "N", DataType = DataType.Int32)]
			public int N { get; set; }

			[Column("Action", CanBeNull = false, DataType = DataType.Int32), ColumnDeclaration(Name = "Action", DataType = DataType.Int32)]
			public SignAction Action { get; set; }

			[Column("RoleRef", CanBeNull = false, DataType = DataType.Guid), ColumnDeclaration(Name = "RoleRef", DataType = DataType.Guid)]
			public Guid RoleRef { get; set; }

			[Association(ThisKey = "RoleRef", OtherKey = "Ref", CanBeNull = true)]
			public SignRole Role { get; set; }

			[Column("SignParticipantRef", CanBeNull = false, DataType = DataType.Guid), ColumnDeclaration(Name = "SignParticipantRef", DataType = DataType.Guid)]
			public Guid SignParticipantRef { get; set; }

			[Association(ThisKey = "SignParticipantRef", OtherKey = "Ref", CanBeNull = true)]
			public SignParticipant SignParticipant { get; set; }

			[Column("Position", CanBeNull = true, DataType = DataType.NVarChar), ColumnDeclaration(Name = "Position", DataType = DataType.NVarChar, Length = 255, Null = true)]
			public string Position { get; set; }

			/// <summary>
			/// Rows of the gatherings the settings' permission lets the user see
			/// </summary>
			public static IQueryable<Participant> PermittedRecords()
			{
				var owners = SignGathering.PermittedRecords();
				return Database.GetTable<Participant>().Where(_ => owners.Any(o => o.Ref == _.OwnerRef));
			}
		}
	}
}
