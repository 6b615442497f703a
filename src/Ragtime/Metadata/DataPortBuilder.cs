/*
 * Collects a DataPort's values in mutable Property objects and child builders, then builds the
 * immutable DataPort. Parsers, designers' consumers and DataPort.Clone fill it. Build runs Setup
 * to install defaults, constructs the object, copies values in Populate, checks them in Validate,
 * and caches the result so later calls return the same instance. CopyTo, Refine and Clone move
 * values between builders.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Ragtime.Dev;
using Ragtime.Metadata;

namespace Ragtime.Metadata {
	partial class DataPort {

		public class Builder: ItemBuilder, IItemBuilder<Builder, DataPort>, IMetadataObjectBuilder, IBuilder {

			private const String ROW_ID = "RowId";

			/// <summary>
			/// Set by DataPort.Clone to the object the builder was copied from.
			/// </summary>
			public DataPort BasedOn;

			protected override String GetTitle() => "DataPort(" + Name.Value + ")";

			/// <summary>
			/// The key handed to the DataPort constructor in Build, so the port is keyed by its
			/// Name.
			/// </summary>
			public override String GetKey() => Name.Value;

			/// <summary>
			/// Child builders are created here with this builder as owner, so parsers and CopyTo
			/// can write into them straight away.
			/// </summary>
			public Builder(ItemBuilder owner) : base(owner) {
				Ui = new DataPortUi.Builder(this);
				Doc = new Documentation.Builder(this);
				Security = new Security.Builder(this);
				Parameters = new Parameter.Collection.Builder(this, "Parameters");
				Record = new DataClass.Builder(this);
			}

			public Builder(ItemBuilder owner, Action<Builder> init): this(owner) {
				init(this);
			}

			/// <summary>
			/// Memoized through ΞResult, so owner, collection and index matter only on the first
			/// call. Setup runs before construction so defaults are ready, and Populate must
			/// precede Validate because Validate reads the built values.
			/// </summary>
			public DataPort Build(Item owner, Metadata.Collection collection, Int32 index) {
				if (ΞResult == null) {
					Setup();
					ΞResult = new DataPort(owner, collection, GetKey(), index);
					ΞResult._Position = _Position;
					Populate(ΞResult);
					Validate(ΞResult);
				}
				return ΞResult;
			}

			/// <summary>
			/// Builds a standalone port with no owner or collection and index Int32.MinValue. A
			/// non-null source overwrites the cached XML, so AsXmlBytes returns that source text
			/// rather than re-serializing.
			/// </summary>
			IMetadataObject IMetadataObjectBuilder.Build(XElement source) {
				var result = Build(null, null, Int32.MinValue);
				if (source != null)
					result.ΞAsXmlBytes = source.SaveToBytes();
				return result;
			}

			IMetadataObjectBase IBuilder.Build(XElement source) => ((IMetadataObjectBuilder)this).Build(source);

			/// <summary>
			/// Each Property is created with the same name that the parsers, designer and
			/// serializer use for the attribute.
			/// </summary>
			public Property<Guid> Id { get; private set; }  = new Property<Guid>("Id");

			public Property<String> DbName { get; private set; }  = new Property<String>("DbName");

			public Property<String> Namespace { get; private set; }  = new Property<String>("Namespace");

			public Property<String> Class { get; private set; }  = new Property<String>("Class");

			public Property<String> Name { get; private set; }  = new Property<String>("Name");

			public Property<String> NameRu { get; private set; }  = new Property<String>("NameRu");

			public Property<String> NamePlural { get; private set; }  = new Property<String>("NamePlural");

			public Property<String> Group { get; private set; }  = new Property<String>("Group");
			public DataPortUi.Builder Ui { get; private set; }

			public Documentation.Builder Doc { get; private set; }

			public Property<Boolean> Internal { get; private set; }  = new Property<Boolean>("Internal");
			public Security.Builder Security { get; private set; }

			public Parameter.Collection.Builder Parameters { get; private set; }
			public DataClass.Builder Record { get; private set; }

			/// <summary>
			/// Cache for Build. The two flags below keep Setup and Validate from running more than
			/// once.
			/// </summary>
			private DataPort ΞResult;

			private Boolean ΞSetUp;

			private Boolean ΞValidated;

			/// <summary>
			/// Each scalar is copied and then registered in ΞInfo via Set, which is what the
			/// indexer and the serializer's Explicit checks read. Child builders are built with the
			/// result as owner, a null collection and index Int32.MinValue.
			/// </summary>
			public void Populate(DataPort result) {
				
				result.Id = Id.Value;
				result.ΞInfo.Set(Id);
				
				result.DbName = DbName.Value;
				result.ΞInfo.Set(DbName);
				
				result.Namespace = Namespace.Value;
				result.ΞInfo.Set(Namespace);
				
				result.Class = Class.Value;
				result.ΞInfo.Set(Class);
				
				result.Name = Name.Value;
				result.ΞInfo.Set(Name);
				
				result.NameRu = NameRu.Value;
				result.ΞInfo.Set(NameRu);
				
				result.NamePlural = NamePlural.Value;
				result.ΞInfo.Set(NamePlural);
				
				result.Group = Group.Value;
				result.ΞInfo.Set(Group);
				result.Ui = Ui.Build(result, null, Int32.MinValue);
				
				
				result.Doc = Doc.Build(result, null, Int32.MinValue);
				
				
				result.Internal = Internal.Value;
				result.ΞInfo.Set(Internal);
				result.Security = Security.Build(result, null, Int32.MinValue);
				
				
				result.Parameters = Parameters.Build(result);
				
				
				result.Record = Record.Build(result, null, Int32.MinValue);
				
				
				
			}

			/// <summary>
			/// Idempotent; the flag is set before any work. Child setups run first, then defaults
			/// are installed. NameRu falls back to Name, and NamePlural falls back to Name + "s",
			/// so "Order" becomes "Orders". Ui.Caption is chosen with Utils.OneOf from Doc.Summary
			/// and Name, DbName defaults to "Main", and CaptionPlural falls back to Caption.
			/// </summary>
			public void Setup() {
				if (ΞSetUp)
					return;
				ΞSetUp = true;
				
				
				Ui.Setup();
				Doc.Setup();
				Security.Setup();
				Parameters.Setup();
				Record.Setup();
				// These lambdas read Name when a default is requested, not now, so later changes
				// to Name still flow into the defaults.
				NameRu.GetDefaultValue = (p) => Name.Value;
				NamePlural.GetDefaultValue = (p) => Name.Value + "s";
				Ui.Caption.GetDefaultValue = (p) => Utils.OneOf(Doc.Summary.Value, Name.Value);
				DbName.DefaultValue = "Main";
				Ui.CaptionPlural.GetDefaultValue = (p) => Ui.Caption.Value;
				// Runs last, so Ui.Caption's default is already installed when DoSetup reads it.
				DoSetup();
			}

			/// <summary>
			/// Runs once. Name, NamePlural and Namespace must be assigned, and Name must differ
			/// from NamePlural; for example, Name "Data" with NamePlural set explicitly to "Data"
			/// fails.
			/// </summary>
			public void Validate(DataPort value) {
				if (ΞValidated)
					return;
				ΞValidated = true;
				MustBeAssigned(value.Name, Name);
				MustBeAssigned(value.NamePlural, NamePlural);
				MustNotBeTheSame(value.Name, value.NamePlural, Name, NamePlural);
				MustBeAssigned(value.Namespace, Namespace);
				
				DoValidate(value);
			}

			/// <summary>
			/// Without an owner the clone is owned by this builder itself.
			/// </summary>
			public DataPort.Builder Clone(ItemBuilder owner = null) {
				var result = new Builder(owner ?? this);
				CopyTo(result);
				return result;
			}

			public void CopyTo(Builder to) {
				Id.CopyTo(to.Id);
				DbName.CopyTo(to.DbName);
				Namespace.CopyTo(to.Namespace);
				Class.CopyTo(to.Class);
				Name.CopyTo(to.Name);
				NameRu.CopyTo(to.NameRu);
				NamePlural.CopyTo(to.NamePlural);
				Group.CopyTo(to.Group);
				Ui.CopyTo(to.Ui);
				Doc.CopyTo(to.Doc);
				Internal.CopyTo(to.Internal);
				Security.CopyTo(to.Security);
				Parameters.CopyTo(to.Parameters);
				Record.CopyTo(to.Record);
			}

			/// <summary>
			/// Delegates to each property's and child builder's own Refine, in the same order as
			/// CopyTo.
			/// </summary>
			public void Refine(Builder by) {
				Id.Refine(by.Id);
				DbName.Refine(by.DbName);
				Namespace.Refine(by.Namespace);
				Class.Refine(by.Class);
				Name.Refine(by.Name);
				NameRu.Refine(by.NameRu);
				NamePlural.Refine(by.NamePlural);
				Group.Refine(by.Group);
				Ui.Refine(by.Ui);
				Doc.Refine(by.Doc);
				Internal.Refine(by.Internal);
				Security.Refine(by.Security);
				Parameters.Refine(by.Parameters);
				Record.Refine(by.Record);
			}

			/// <summary>
			/// Forces the record's name to "Record". The record caption default is taken from
			/// Ui.Caption.Value at this moment, a snapshot unlike the lazy defaults in Setup.
			/// </summary>
			private void DoSetup() {
				Record.Name.Value = "Record";
				Record.Ui.Caption.DefaultValue = Ui.Caption.Value;
			}

			/// <summary>
			/// Reports an error when Ui.OwnerRef is set but no matching field was resolved; the
			/// message names the field as Record.&lt;OwnerRef&gt;.
			/// </summary>
			private void DoValidate(DataPort value) {
				ErrorIf(value.Ui.OwnerRef != null && value.Ui.OwnerRefField == null, "Поле Record." + value.Ui.OwnerRef + ", на которое указывает Ui.OwnerRef, не найдено");
			}

			/// <summary>
			/// Mirrors DataPort.FullName, but uses the builder's current values.
			/// </summary>
			string IMetadataObjectBuilder.FullName => GetOwner() is IMetadataObjectBuilder owner ? owner.FullName + "." + Name.Value : Namespace.Value + (Class.Value.IsNotNullOrEmpty() ? "." + Class.Value : "") + "." + Name.Value;

			IMetadataUiBuilder IMetadataObjectBuilder.Ui => Ui;
		}
	}
}
