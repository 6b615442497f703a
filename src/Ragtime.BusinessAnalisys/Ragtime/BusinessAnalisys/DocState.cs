using System;
using LinqToDB.Mapping;
using Ragtime.Metadata;
using Ragtime.Client;
using Ragtime.Data;
using Ragtime.Presentation;
using System.Linq;
using Ragtime.BusinessAnalisys.Schema;

namespace Ragtime.BusinessAnalisys
{
public struct DocInstanceKey : IEquatable<DocInstanceKey>

{
   public readonly Guid DocTypeRef;
   private readonly string _InstanceName;
   public DocInstanceKey(IDocInstance instance)
   {
      DocTypeRef = instance.DocTypeRef;
      _InstanceName = instance.InstanceName ?? "";
   }
   public string InstanceName { get => _InstanceName ?? ""; }

   public override bool Equals(object to) => to is DocInstanceKey key && Eq(this, key);
   public override int GetHashCode() => DocTypeRef.GetHashCode() ^ InstanceName.GetHashCode();
   public bool Equals(DocInstanceKey to) => Eq(this, to);
   public static bool operator ==(DocInstanceKey a, DocInstanceKey b) => Eq(a, b);
   public static bool operator !=(DocInstanceKey a, DocInstanceKey b) => !Eq(a, b);
   private static bool Eq(DocInstanceKey a, DocInstanceKey b) => a.DocTypeRef == b.DocTypeRef && a.InstanceName == b.InstanceName;
}

[System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
[Ragtime.Metadata.MetadataAttribute("H4sIAAAAAAAACpVUz27TMBh/Fcv3ZGWbWCo1ndJ2ZTswTVt3QhxM4k2W8qeKE8Ru7UDArTfghAR3JKiItrVb+wr2K/ACvAKfHWXT4sLEpWrq3z//vq/5PV+2tl9FIXpJU86S2MWP7AZGNPaTgMWnLs6zE8vB2+1Wj2SkGxLO0V7g4g2n3+x3nY617nhda9NrbFrN9U7T2nrsNbc2uh2vseNgtE8iyofEpy4+JKcZi6jdyTmLKedeTELGz3gJcnEv8Y8yklHcbh0z1CXDTKcRX8RCjuU5fE7EjbgUBRI/xULM5GtxLQpxA0ffcYU/CPOUhCZLTkzWQkwx6lHup+x/vJCYIjgsxAxgCjoCxBXSX9/Bj8D5AdQLhZFjSywVQL5VD3Ksoq61W31Gw6C6910CjI6ZfXfzz2IJyYFTZsFocDYEAs9SGIypk/jq/JCe1GS+Anm5sjTADhLNzCMaZ4bkXswzEvtUPdVEv8FNL0DpGjLO5USOHkinR2tmMwq/DfW3dbGrtLaWfJoENCz3pm65S/iRT+qlftIFFPIcfCcI2p2pfqv0L5IkNIQGNI1YDBZBTesjUKegNZLvVan/FPF8Rdq/r/DrzQc1mEJc6RamalErFbZiIDsB/F2gAD2AuQ3dL4Bebsnl/Qk8e66tdlkQUHDK0txsCOQOUsqhTLJi/R5yMOT0eEvEk5yVZRn+a7evkfYfPg80MnsEAAA=", true)]
[MetadataItem(typeof(DocState), "38f9fc8b-28ac-4a04-92b9-76a973cba0e8", ""), MetadataLocation("Ragtime.BusinessAnalisys", "Ragtime.BusinessAnalisys.DocState", "Ragtime.BusinessAnalisys.DocState", @"C:\Work\Ragtime\Ragtime.PG\Main\BusinessAnalisys\Ragtime.BusinessAnalisys\Src\DataFlow\DocState\DocState.metadata")]
[Table("DocState", IsColumnAttributeRequired=(true))]
public class DocState : IDocState, IDocInstance
{
	public DocInstanceKey Key { get => new DocInstanceKey(this); }
#region Implementation detail

	[Ui]
	static IDocState[] GetIn(Guid ownerRef, string elementId)
	{
      var element = GetDataFlowElement(ownerRef, elementId);
      IDocState[] ret = (element == null) 
         ? null 
         : element.InData.ToArray();
      if (ret == null)
         ret = new DocState[0];
      return ret;
	}

	[Ui]
	static IDocState[] GetResult(Guid ownerRef, string elementId)
	{
      var element = GetDataFlowElement(ownerRef, elementId);
      IDocState[] ret = (element == null) 
         ? null 
         : element.ResultData.ToArray();
      if (ret == null)
         ret = new DocState[0];
      return ret;
	}

	[Ui]
	static IDocState[] GetOut(Guid ownerRef, string elementId)
	{
      var element = GetDataFlowElement(ownerRef, elementId);
      IDocState[] ret = (element == null) 
         ? null 
         : element.OutData.ToArray();
      if (ret == null)
         ret = new DocState[0];
      return ret;
	}

   static ISupportsDataFlow GetDataFlowElement(Guid ownerRef, string elementId)
   {
      var elements = BusinessProcess.GetElements(ownerRef);
      IElement el = elements.FirstOrDefault(e => e.Id == elementId);
      if (el is Operation op)
         if (op.Entry != null)
            el = op.Entry;
      return el as ISupportsDataFlow;
   }

	public DocState()
	{
		this.Ref = System.Guid.NewGuid();
   }
	#endregion

	public static Ragtime.Metadata.DataClass Metadata { get => Cataloque.GetItem<Ragtime.Metadata.DataClass>(typeof(DocState), true); }
	public Ragtime.Metadata.DataClass GetMetadata() => Metadata;


		string ΞDescription;
		[Ragtime.Data.ColumnDeclaration(Name = "Description", DataType = LinqToDB.DataType.NVarChar, Length = 30, Null = true), Column(Name = "Description", DataType = LinqToDB.DataType.NVarChar, CanBeNull = true)]
			public string Description 
		{
				get
				{
					return this.ΞDescription;
				}

				set
				{
					this.ΞDescription = value;
				}
		}

		public static Ragtime.Metadata.Field DescriptionMetadata { get => Metadata.Fields.Get("Description"); }


		Guid ΞDocTypeRef;
		[Ragtime.Data.ColumnDeclaration(Name = "DocTypeRef", DataType = LinqToDB.DataType.Guid), Column(Name = "DocTypeRef", DataType = LinqToDB.DataType.Guid, CanBeNull = false)]
			public Guid DocTypeRef 
		{
				get
				{
					return this.ΞDocTypeRef;
				}

				set
				{
					this.ΞDocTypeRef = value;
				}
		}

		public static Ragtime.Metadata.Field DocTypeRefMetadata { get => Metadata.Fields.Get("DocTypeRef"); }


		Document ΞDocType;
		[Association(ThisKey = "DocTypeRef", OtherKey = "Ref")]
			public Document DocType 
		{
				get
				{
					return CodeHelper.GetCached(this.DocTypeRef, ref this.ΞDocType);
				}

				set
				{
					CodeHelper.SetCached(ref this.ΞDocType, value, (a) => this.DocTypeRef=(a));
				}
		}

		public string DocTypePresentation { get => Service.Get(Guid.Parse("cc3f89d8-40ee-4a43-b2e6-6c35296334a6"), this.DocTypeRef); }


		string ΞInstanceName;
		[Ragtime.Data.ColumnDeclaration(Name = "InstanceName", DataType = LinqToDB.DataType.NVarChar, Length = 30, Null = true), Column(Name = "InstanceName", DataType = LinqToDB.DataType.NVarChar, CanBeNull = true)]
			public string InstanceName 
		{
				get
				{
					return this.ΞInstanceName;
				}

				set
				{
					this.ΞInstanceName = value;
				}
		}

		public static Ragtime.Metadata.Field InstanceNameMetadata { get => Metadata.Fields.Get("InstanceName"); }


		Guid ΞStateRef;
		[Ragtime.Data.ColumnDeclaration(Name = "StateRef", DataType = LinqToDB.DataType.Guid), Column(Name = "StateRef", DataType = LinqToDB.DataType.Guid, CanBeNull = false)]
			public Guid StateRef 
		{
				get
				{
					return this.ΞStateRef;
				}

				set
				{
					this.ΞStateRef = value;
				}
		}

		public static Ragtime.Metadata.Field StateRefMetadata { get => Metadata.Fields.Get("StateRef"); }


		Document.StateModelState ΞState;
		[Association(ThisKey = "StateRef", OtherKey = "Ref")]
			public Document.StateModelState State 
		{
				get
				{
					return CodeHelper.GetCached(this.StateRef, ref this.ΞState);
				}

				set
				{
					CodeHelper.SetCached(ref this.ΞState, value, (a) => this.StateRef=(a));
				}
		}

		public string StatePresentation { get => Service.Get(Guid.Parse("5e3e26fc-da32-b040-e5d4-50e892597917"), this.StateRef); }


		bool ΞHasScan;
		[Ragtime.Data.ColumnDeclaration(Name = "HasScan", DataType = LinqToDB.DataType.Boolean), Column(Name = "HasScan", DataType = LinqToDB.DataType.Boolean, CanBeNull = false)]
			public bool HasScan 
		{
				get
				{
					return this.ΞHasScan;
				}

				set
				{
					this.ΞHasScan = value;
				}
		}

		public static Ragtime.Metadata.Field HasScanMetadata { get => Metadata.Fields.Get("HasScan"); }


		bool ΞTerminated;
		[Ragtime.Data.ColumnDeclaration(Name = "Terminated", DataType = LinqToDB.DataType.Boolean), Column(Name = "Terminated", DataType = LinqToDB.DataType.Boolean, CanBeNull = false)]
			public bool Terminated 
		{
				get
				{
					return this.ΞTerminated;
				}

				set
				{
					this.ΞTerminated = value;
				}
		}

		public static Ragtime.Metadata.Field TerminatedMetadata { get => Metadata.Fields.Get("Terminated"); }


		int ΞActionN;
		[Ragtime.Data.ColumnDeclaration(Name = "ActionN", DataType = LinqToDB.DataType.Int32), Column(Name = "ActionN", DataType = LinqToDB.DataType.Int32, CanBeNull = false)]
			public int ActionN 
		{
				get
				{
					return this.ΞActionN;
				}

				set
				{
					this.ΞActionN = value;
				}
		}

		public static Ragtime.Metadata.Field ActionNMetadata { get => Metadata.Fields.Get("ActionN"); }


		string[] ΞEds;
		[Ragtime.Data.ColumnDeclaration(Name = "Eds", DataType = LinqToDB.DataType.NVarChar, Length = 4000, Null = true), Column(Name = "Eds", DataType = LinqToDB.DataType.NVarChar, CanBeNull = true)]
			public string[] Eds 
		{
				get
				{
					return this.ΞEds;
				}

				set
				{
					this.ΞEds = value;
				}
		}

		public static Ragtime.Metadata.Field EdsMetadata { get => Metadata.Fields.Get("Eds"); }


		string ΞEdsPresentation;
		[Ragtime.Data.ColumnDeclaration(Name = "EdsPresentation", DataType = LinqToDB.DataType.NVarChar, Length = 30, Null = true), Column(Name = "EdsPresentation", DataType = LinqToDB.DataType.NVarChar, CanBeNull = true)]
			public string EdsPresentation 
		{
				get
				{
					return this.ΞEdsPresentation;
				}

				set
				{
					this.ΞEdsPresentation = value;
				}
		}

		public static Ragtime.Metadata.Field EdsPresentationMetadata { get => Metadata.Fields.Get("EdsPresentation"); }


		Guid ΞRef;
		[Ragtime.Data.ColumnDeclaration(Name = "Ref", DataType = LinqToDB.DataType.Guid), Column(Name = "Ref", DataType = LinqToDB.DataType.Guid, CanBeNull = false)]
			public Guid Ref 
		{
				get
				{
					return this.ΞRef;
				}

				set
				{
					this.ΞRef = value;
				}
		}

		public static Ragtime.Metadata.Field RefMetadata { get => Metadata.Fields.Get("Ref"); }

	[System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
	public class RuleSet : Ragtime.ViewModel.IRuleSet
	{
		#region Rules info
		public Ragtime.ViewModel.FieldState
			Description = new Ragtime.ViewModel.FieldState(){ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false}
			,DocType = new Ragtime.ViewModel.FieldState(){ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false}
			,InstanceName = new Ragtime.ViewModel.FieldState(){ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false}
			,State = new Ragtime.ViewModel.FieldState(){ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false}
			,HasScan = new Ragtime.ViewModel.FieldState(){ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false}
			,Terminated = new Ragtime.ViewModel.FieldState(){ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false}
			,ActionN = new Ragtime.ViewModel.FieldState(){ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false}
			,Eds = new Ragtime.ViewModel.FieldState(){ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false}
			,EdsPresentation = new Ragtime.ViewModel.FieldState(){ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false}
			,Ref = new Ragtime.ViewModel.FieldState(){ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false}
		;
		#endregion
		public void ForEach(Action<Ragtime.ViewModel.FieldState> action)
		{
			if (action == null)
				return;
			action(this.Description);
			action(this.DocType);
			action(this.InstanceName);
			action(this.State);
			action(this.HasScan);
			action(this.Terminated);
			action(this.ActionN);
			action(this.Eds);
			action(this.EdsPresentation);
			action(this.Ref);
		}



		public void ReadOnly() => this.ForEach(a => a.ReadOnly = true); 

		public void TurnRecommendedIntoRequired() => this.ForEach(
			a => 
			{ if (a.Recommended == true) a.Required = true; }
			); 

	}
}
}
