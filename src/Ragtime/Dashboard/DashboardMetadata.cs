using System;
using System.CodeDom.Compiler;
using LinqToDB;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using Ragtime.Data;
using Ragtime.Serialization;
using Newtonsoft.Json.Linq;
using Ragtime.Dev;
using Newtonsoft.Json;
using Ragtime.Calculation;
using Ragtime.RefObject;
using Ragtime.Metadata;
using Ragtime.TableViewer;
using Ragtime.Security;
using Ragtime.Runtime;
using Ragtime.ViewModel;
using System.Data;
using Ragtime.ImportExport;
using System.Collections;
using Ragtime;

#pragma warning disable 618
namespace Ragtime.Dashboard
{
	[GeneratedCode("Ragtime", "0")]
	public partial class Dashboard
	{
		Ragtime.Metadata.IMetadataObject IExportable.Metadata => Metadata;
		string IExportable.GetKey() => $"{Metadata.FullName}[{this.Ref}]";
		string IExportable.Title => Metadata.Ui.Caption + " - " + Presentation;
		void IExportable.Validate() => Ragtime.RefObject.ImportExport.CodeHelper.ExportValidate(this);
		IEnumerable<IExportable> IExportable.GetSlaves() => Slaves.Cast<IExportable>();

		string ImportExport.IImportable.GetKey() => $"{Metadata.FullName}[{this.Ref}]";
		string ImportExport.IImportable.Title => Metadata.Ui.Caption + " - " + Presentation;
		bool ImportExport.IImportable.Prepare(JObject data) => Ragtime.RefObject.ImportExport.CodeHelper.ImportPrepare(this, data);
		void ImportExport.IImportable.Write() => this.Write();
		void ImportExport.IImportable.Delete(JObject data) => Ragtime.RefObject.ImportExport.CodeHelper.ImportDelete(this, data);



		#region Events
		public static Event<EntityEventHandler<Dashboard>> BeforeMakeNew =
			new Event<EntityEventHandler<Dashboard>>();

		public static Event<NewEventHandler<Guid, Dashboard>> OnMakeNew =
			new Event<NewEventHandler<Guid, Dashboard>>();

		public static Event<EntityEventHandler<Dashboard>> OnComplete =
			new Event<EntityEventHandler<Dashboard>>();

		public static Event<CalculationEventHandler<Dashboard>> OnCalculate =
			new Event<CalculationEventHandler<Dashboard>>();

		public static Event<ValidateEventHandler<Dashboard>> OnValidate =
			new Event<ValidateEventHandler<Dashboard>>();

		public static Event<EntityEventHandler<Dashboard>> OnApplyRules =
			new Event<EntityEventHandler<Dashboard>>();

		public static Event<EntityEventHandler<Dashboard>> BeforeStore =
			new Event<EntityEventHandler<Dashboard>>();

		public static Event<EntityEventHandler<Dashboard>> AfterStore =
			new Event<EntityEventHandler<Dashboard>>();

		public static Event<DeleteEventHandler<Guid, Dashboard>> BeforeDelete =
			new Event<DeleteEventHandler<Guid, Dashboard>>();

		public static Event<DeleteEventHandler<Guid, Dashboard>> AfterDelete =
			new Event<DeleteEventHandler<Guid, Dashboard>>();

		public static Event<EntityEventHandler<Dashboard>> BeforeKill =
			new Event<EntityEventHandler<Dashboard>>();

		public static Event<EntityEventHandler<Dashboard>> AfterKill =
			new Event<EntityEventHandler<Dashboard>>();

		public static Event<EntityEventHandler<Dashboard>> BeforeRevive =
			new Event<EntityEventHandler<Dashboard>>();

		public static Event<EntityEventHandler<Dashboard>> AfterRevive =
			new Event<EntityEventHandler<Dashboard>>();

		public static Event<StoreSlaveEventHandler<Guid>> AfterStoreSlave =
			new Event<StoreSlaveEventHandler<Guid>>();
		#endregion

		#region Record Level Security
		public static UnsecuredGuard Guard => new UnsecuredGuard();

		IGuard RefObject.IRefObject.Guard => Guard;
		public static IQueryable<Dashboard> PermittedRecords(bool withKilled) => Guard.Permitted(Records(withKilled), _ => _.LabelThumbprint);
		public static IQueryable<Dashboard> PermittedRecords() => PermittedRecords(false);

		bool RefObject.IRefObject.IsFolder 
		{
			get => false;
			set {}
		}

		#endregion
	}
}
#pragma warning restore 618
