using System;
using System.Collections.Generic;
using System.Linq;
using LinqToDB;
using Ragtime.Data;
using Ragtime.Security;

namespace Ragtime.SignSheet
{
	/// <summary>
	/// Настройка сбора подписей: for a document type and one of its transitions, which roles and
	/// participants take which part (preliminary control, endorsement, approval), and which
	/// transitions of the document run when the sheet is accepted, rejected or revoked.
	/// A state model transition names its gathering by Code (Transition.SignGathering); the sheet
	/// keeps that code in its TransitionName.
	/// </summary>
	[LinqToDB.Mapping.Table("Ragtime_SignSheet_Gathering", IsColumnAttributeRequired = true)]
	public class SignGathering
	{
		[LinqToDB.Mapping.Column("Ref", CanBeNull = false, IsPrimaryKey = true, PrimaryKeyOrder = 0, DataType = LinqToDB.DataType.Guid)]
		[Ragtime.Data.ColumnDeclaration(Name = "Ref", DataType = LinqToDB.DataType.Guid)]
		public Guid Ref { get; set; }

		[LinqToDB.Mapping.Column("Killed", CanBeNull = false, DataType = LinqToDB.DataType.Boolean)]
		[Ragtime.Data.ColumnDeclaration(Name = "Killed", DataType = LinqToDB.DataType.Boolean)]
		public bool Killed { get; set; }

		/// <summary>
		/// The id by which transitions name this gathering
		/// </summary>
		[LinqToDB.Mapping.Column("Code", CanBeNull = false, DataType = LinqToDB.DataType.NVarChar)]
		[Ragtime.Data.ColumnDeclaration(Name = "Code", DataType = LinqToDB.DataType.NVarChar, Length = 50)]
		public string Code { get; set; }

		[LinqToDB.Mapping.Column("Name", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[Ragtime.Data.ColumnDeclaration(Name = "Name", DataType = LinqToDB.DataType.NVarChar, Length = 255, Null = true)]
		public string Name { get; set; }

		/// <summary>
		/// Document type the gathering is for; empty means any type
		/// </summary>
		[LinqToDB.Mapping.Column("DocumentTypeId", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
		[Ragtime.Data.ColumnDeclaration(Name = "DocumentTypeId", DataType = LinqToDB.DataType.Guid)]
		public Guid DocumentTypeId { get; set; }

		[LinqToDB.Mapping.Column("AcceptTransitionName", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[Ragtime.Data.ColumnDeclaration(Name = "AcceptTransitionName", DataType = LinqToDB.DataType.NVarChar, Length = 50, Null = true)]
		public string AcceptTransitionName { get; set; }

		[LinqToDB.Mapping.Column("RejectTransitionName", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[Ragtime.Data.ColumnDeclaration(Name = "RejectTransitionName", DataType = LinqToDB.DataType.NVarChar, Length = 50, Null = true)]
		public string RejectTransitionName { get; set; }

		[LinqToDB.Mapping.Column("RevokeTransitionName", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
		[Ragtime.Data.ColumnDeclaration(Name = "RevokeTransitionName", DataType = LinqToDB.DataType.NVarChar, Length = 50, Null = true)]
		public string RevokeTransitionName { get; set; }

		/// <summary>
		/// Days a participant has for the answer in each phase; the sheet's plan dates are set from it
		/// </summary>
		[LinqToDB.Mapping.Column("Days", CanBeNull = false, DataType = LinqToDB.DataType.Int32)]
		[Ragtime.Data.ColumnDeclaration(Name = "Days", DataType = LinqToDB.DataType.Int32)]
		public int Days { get; set; }

		private List<Participant> ΞParticipants;

		public List<Participant> Participants
		{
			get
			{
				if (ΞParticipants == null)
					ΞParticipants = Ref == Guid.Empty ? new List<Participant>() : Participant.Records(Ref).ToList();
				return ΞParticipants;
			}
			set => ΞParticipants = value;
		}

		#region Parameters
		public class Parameters : Ragtime.Data.Parameters
		{
			public bool WithKilled { get; set; }

			public Guid DocumentTypeId { get; set; }

			public override void Complete()
			{
				if (!HasValue("WithKilled")) WithKilled = false;
			}

			public override void Validate()
			{
			}
		}

		public static IQueryable<SignGathering> ApplyParameters(IQueryable<SignGathering> data, Parameters parameters)
		{
			parameters.Complete();
			parameters.Validate();
			if (!parameters.WithKilled) data = data.Where(_ => !_.Killed);
			if (parameters.DocumentTypeId != Guid.Empty) data = data.Where(_ => _.DocumentTypeId == parameters.DocumentTypeId);
			return data;
		}
		#endregion Parameters

		#region Init
		/// <summary>
		/// The gathering has no metadata object of its own, so its two tables are made here, once the
		/// database structure is ready, when they are missing.
		/// </summary>
		[Ragtime.Runtime.InitContent]
		public static void ΞTablesInitContentΞ()
		{
			using (Database.Use("Main", false, false, DbFlags.None))
			{
				var dd = new DataDefinition(Database.Current.Provider);
				if (!dd.Provider.TableExists(DataDefinition.TableDbName(typeof(SignGathering))))
				{
					dd.CreateTable<SignGathering>();
					dd.CreateIndex(typeof(SignGathering), null, new[] { "Ref" }, true);
				}
				if (!dd.Provider.TableExists(DataDefinition.TableDbName(typeof(Participant))))
				{
					dd.CreateTable<Participant>();
					dd.CreateIndex(typeof(Participant), null, new[] { "OwnerRef", "N" }, true);
				}
			}
		}
		#endregion Init

		#region Records
		public static ITable<SignGathering> Table() => Database.GetTable<SignGathering>();

		public static IQueryable<SignGathering> Records(bool withKilled = false)
		{
			IQueryable<SignGathering> data = Table();
			if (!withKilled) data = data.Where(_ => !_.Killed);
			return data;
		}

		public static SignGatheringGuard Guard => new SignGatheringGuard();

		public static IQueryable<SignGathering> PermittedRecords(bool withKilled)
		{
			Guard.CheckPermission(new ViewAction());
			return Records(withKilled);
		}

		public static IQueryable<SignGathering> PermittedRecords() => PermittedRecords(false);

		/// <summary>
		/// The gathering that transitions name by the id. With a document type, one for that type wins
		/// over one for any type; without, the first with the id.
		/// </summary>
		public static SignGathering Find(string id, Guid documentTypeId = default(Guid))
		{
			if (string.IsNullOrEmpty(id)) return null;
			var data = Records().Where(_ => _.Code == id);
			if (documentTypeId != Guid.Empty)
				data = data.Where(_ => _.DocumentTypeId == documentTypeId || _.DocumentTypeId == Guid.Empty).OrderByDescending(_ => _.DocumentTypeId == documentTypeId);
			return data.FirstOrDefault();
		}
		#endregion Records

		#region Write
		public void Write()
		{
			ApplicationError.ThrowIf(string.IsNullOrWhiteSpace(Code), "Поле 'Код': значение не указано");
			ApplicationError.ThrowIf(Participants.Any(_ => _.ParticipantRef == Guid.Empty && _.RoleRef == Guid.Empty), "Участник сбора подписей: не указаны ни участник, ни роль");
			using (var scope = Database.Current.EnterTransaction(System.Data.IsolationLevel.Unspecified))
			{
				if (Ref == Guid.Empty) Ref = DbId.New();
				for (var i = 0; i < Participants.Count; i++)
				{
					Participants[i].OwnerRef = Ref;
					Participants[i].N = i + 1;
				}
				Database.InsertOrReplace(this);
				LinqExtensions.Delete(Participant.Table(Ref));
				foreach (var item in Participants) Database.Insert(item);
				scope.Commit();
			}
		}

		/// <summary>
		/// Saves a gathering sent by the client (a killed one stays out of Find); needs the update
		/// permission of the guard.
		/// </summary>
		[Ragtime.Client.Ui]
		public static SignGathering Save(SignGathering gathering)
		{
			Guard.CheckPermission(new UpdateAction());
			gathering.Write();
			return gathering;
		}
		#endregion Write

		#region Transitions
		public static string GetAcceptTransitionName(string id) => Find(id)?.AcceptTransitionName;

		public static string GetRejectTransitionName(string id) => Find(id)?.RejectTransitionName;

		public static string GetRevokeTransitionName(string id) => Find(id)?.RevokeTransitionName;
		#endregion Transitions

		#region Start
		/// <summary>
		/// Makes the sign sheet of the document for the gathering named by the id and starts it: the
		/// sheet goes to InProcess and the participants of the first phase are mailed. A row with a
		/// role and no participant brings in every participant of that role.
		/// </summary>
		public static SignSheet Start(string id, Ragtime.RefObject.IRefObject document)
		{
			var documentMetadata = document.GetMetadata();
			var gathering = Find(id, documentMetadata.Id);
			ApplicationError.ThrowIf(gathering == null, $"Сбор подписей '{id}' не настроен для документов типа '{documentMetadata.Ui.Caption}'");

			var sheet = new SignSheet();
			sheet.MakeNew();
			var today = DateTime.Now.Date;
			sheet.DocDate = today;
			sheet.DocumentTypeId = documentMetadata.Id;
			sheet.DocumentTypeCaption = documentMetadata.Ui.Caption;
			sheet.TransitionName = gathering.Code;
			sheet.TransitionCaption = gathering.Name ?? gathering.Code;
			sheet.DocumentRef = document.Ref;
			sheet.DocumentPresentation = document.Presentation;
			sheet.DatePreControlPlan = today.AddDays(gathering.Days);
			sheet.DateEndorsementPlan = today.AddDays(gathering.Days);
			sheet.DateApprovalPlan = today.AddDays(gathering.Days);
			foreach (var item in gathering.Participants.OrderBy(_ => _.N))
			{
				var participants = item.ParticipantRef != Guid.Empty
					? new[] { item.ParticipantRef }
					: SignParticipant.Records().Where(_ => _.RoleRef == item.RoleRef && !_.Disabled).Select(_ => _.Ref).ToArray();
				foreach (var participantRef in participants)
				{
					sheet.Nodes.Add(new SignSheet.Node
					{
						Action = item.Action,
						RoleRef = item.RoleRef,
						ParticipantRef = participantRef,
						Position = item.Position,
						Status = SignStatus.None
					});
				}
			}
			sheet.Write();
			sheet.ExecuteStartTransition();
			return sheet;
		}
		#endregion Start

		#region Participant
		/// <summary>
		/// Who takes which part in the gathering
		/// </summary>
		[LinqToDB.Mapping.Table("Ragtime_SignSheet_Gathering_Participant", IsColumnAttributeRequired = true)]
		public class Participant
		{
			[LinqToDB.Mapping.Column("OwnerRef", CanBeNull = false, IsPrimaryKey = true, PrimaryKeyOrder = 0, DataType = LinqToDB.DataType.Guid)]
			[Ragtime.Data.ColumnDeclaration(Name = "OwnerRef", DataType = LinqToDB.DataType.Guid)]
			public Guid OwnerRef { get; set; }

			[LinqToDB.Mapping.Column("N", CanBeNull = false, IsPrimaryKey = true, PrimaryKeyOrder = 1, DataType = LinqToDB.DataType.Int32)]
			[Ragtime.Data.ColumnDeclaration(Name = "N", DataType = LinqToDB.DataType.Int32)]
			public int N { get; set; }

			[LinqToDB.Mapping.Column("Action", CanBeNull = false, DataType = LinqToDB.DataType.Int32)]
			[Ragtime.Data.ColumnDeclaration(Name = "Action", DataType = LinqToDB.DataType.Int32)]
			public SignAction Action { get; set; }

			[LinqToDB.Mapping.Column("RoleRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
			[Ragtime.Data.ColumnDeclaration(Name = "RoleRef", DataType = LinqToDB.DataType.Guid)]
			public Guid RoleRef { get; set; }

			[LinqToDB.Mapping.Column("ParticipantRef", CanBeNull = false, DataType = LinqToDB.DataType.Guid)]
			[Ragtime.Data.ColumnDeclaration(Name = "ParticipantRef", DataType = LinqToDB.DataType.Guid)]
			public Guid ParticipantRef { get; set; }

			[LinqToDB.Mapping.Column("Position", CanBeNull = true, DataType = LinqToDB.DataType.NVarChar)]
			[Ragtime.Data.ColumnDeclaration(Name = "Position", DataType = LinqToDB.DataType.NVarChar, Length = 255, Null = true)]
			public string Position { get; set; }

			public static ITable<Participant> Table() => Database.GetTable<Participant>();

			public static IQueryable<Participant> Table(Guid ownerRef) => Table().Where(_ => _.OwnerRef == ownerRef);

			public static IQueryable<Participant> Records(Guid ownerRef) => Table(ownerRef).OrderBy(_ => _.N);

			/// <summary>
			/// Rows of the gatherings the user may see
			/// </summary>
			public static IQueryable<Participant> PermittedRecords()
			{
				var owners = SignGathering.PermittedRecords();
				return Table().Where(_ => owners.Any(o => o.Ref == _.OwnerRef));
			}
		}
		#endregion Participant
	}
}
