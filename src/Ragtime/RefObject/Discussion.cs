using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Linq.Expressions;
using LinqToDB;
using LinqToDB.Mapping;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Ragtime;
using Ragtime.Data;
using Ragtime.Metadata;
using Ragtime.RefObject;
using Ragtime.Runtime;
using Ragtime.Security;
using Ragtime.Serialization;
using Ragtime.Signal;
using Ragtime.TableViewer;
using Ragtime.ViewModel;

namespace Ragtime.RefObject
{
	[Ragtime.Metadata.MetadataAttribute("H4sIAAAAAAAACpWU3U4TQRTHX2Uy122hhRpM2hIDqE1ASLt4a6YzZ3HMdrfZnTWtVwIJMcZEL7z26wkQqSBgeYXZJ/EVPLPdD7JUU9Kk2dn575zf+Z9z5s/ldWN12HfIS/AD6blNWq0sUgIu94R095o0VHZ5ha62Gh2wt3svgCuCcjdo0g7bU7IPlS1QTDDFSumLNc8HStqiSYFzYXNeLy/b96C8LHrV8n3GWRlqotdbqS2tLIllSp6wPgQDxiE/Mws23W3SdRnwMDCElFie5wSgnmbEpRolXf4c+ix7V6etxrrHW/qT/h7tR4f6pz7VY/1bn+txY8HsNHYlWWMDFctnyWi6veOEPnNmiaL3lCy0Gl3l+WwPEtQkh2c3kVH0UIIjEsmODwG4ipnTKdmVlcdSCEAO5YdoXXJepStfobi6iAXphA4ElbaNuW96pi6WH7qcKbh19nr80hoNkmcLWbZtGw2jBPPGND7q4+hAH5NoX0/0GeZynOaCJLklX/PdPP5Gf6BGTcpC5cXyDjCx7TqjFL0AY3kDyVOaQPnYUinFN7TwCin0Bca5wh86arCi1zNYEnHRmlq9fhdrLBiqf8NcYG0P5seJ5UWgPhveBWhDyGkLTJmkm9XoC0Yw1l9ERyY+wcUEF4c5WAFpng8K0acThqOWxn8USpECmF5/G6d5UEJTYl/wlAn6gf5EhwQf0QCMeKIvTYiZzulfM9q7gLEbgB9D4J/l5XdAF3joSzWqGEGK9RljXEbvsDEnGNj08disSzdxzvVJ9MbE/h/SWubcB5THic3T0JssUFt4NdoSC4rfzz9t+togxl6d4ryN9Q89IYhzNsXLL5RbfhVm70E8e8jVdgUME652lZKYEy/mrK6l2FZULmT3aesvxzM/KvEFAAA=", true)]
	[Metadata.MetadataLocationAttribute("Ragtime", "Ragtime.RefObject.Discussion", "Ragtime.RefObject.Discussion", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\Ragtime\\Src\\RefObject\\Discussions\\Discussion.metadata")]
	[Metadata.MetadataItemAttribute(typeof(Discussion), "eccdfcc5-4f6e-4db1-9aca-e2dbb82383d4", "")]
	[Table("Ragtime_Discussion", IsColumnAttributeRequired = true)]
	[System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]

	public partial class Discussion : IRefObject , IReferencable , Ragtime.Security.IAny , IHasFulltextLookup , Ragtime.ImportExport.IExportable , Ragtime.ImportExport.IImportable
	{
		public static DiscussionInfo GetInfo( Guid ownerRef )
		{
			var query = Records().Where( x => x.ObjectRef==ownerRef ).OrderByDescending( x => x.Date );
			return new DiscussionInfo{
				Last = query.OrderByDescending( x => x.Date ).FirstOrDefault(),
				Count = query.Count() };
		}

		[Ragtime.Client.UiAttribute]
		public void KillSingle()
		{
			Kill();
		}
		void CheckCanEdit()
		{
			ApplicationError.ThrowIf( User.Ref!=User.GetCurrent().Ref , "Нельзя изменять или удалять чужие записи."); 
			var top = Records().Where( x => x.ObjectRef==ObjectRef ).OrderByDescending( x => x.Date ).Select( x => x.Ref ).First();
			ApplicationError.ThrowIf( Ref!=top , "Нельзя изменить или удалить эту запись: уже оставлена более новая." ); 
		}
		private static void Notify( Guid objectRef )
		{
			Ragtime.Signal.Service.Enqueue("Discussion.For("+objectRef+")", GetInfo(objectRef) );
		}
		[ Init ]
		public static void InitializeDatabase()
		{
			AfterStore += e => Notify( e.ObjectRef );
			AfterDelete += ( @ref , getOld ) => Notify( getOld().ObjectRef );
			AfterKill += disc => Notify( disc.ObjectRef );
		}

		#region IRefObject
		#region Произвольные свойства
		public static Ragtime.Metadata.RefObject Metadata { get{ return Cataloque.GetItem<Ragtime.Metadata.RefObject>(typeof(Discussion),true); } }
		public Ragtime.Metadata.RefObject GetMetadata() { return Metadata; }

		[Column("Ref" , IsPrimaryKey = true , PrimaryKeyOrder = 0 , CanBeNull = false , DataType = DataType.Guid) ]
		[ColumnDeclaration( Name = "Ref" , DataType = DataType.Guid )]
		public Guid Ref
		{
			get{ return ΞRef; }
			set
			{
				ΞRef=value;
				DoAfterChangeRef( value );
			}
		}
		private void DoAfterChangeRef( Guid value ) { LinkTableParts(false); }
		private Guid ΞRef;

		public static Ragtime.Metadata.Field RefMetadata { get{ return Metadata.Fields.Get("Ref"); } }
		[Column("FamilyRef" , CanBeNull = false , DataType = DataType.Guid) ]
		[ColumnDeclaration( Name = "FamilyRef" , DataType = DataType.Guid )]
		public Guid FamilyRef
		{
			get{ return ΞFamilyRef; }
			set
			{
				ΞFamilyRef=value;
			}
		}
		private Guid ΞFamilyRef;

		public static Ragtime.Metadata.Field FamilyRefMetadata { get{ return Metadata.Fields.Get("FamilyRef"); } }
		[Column("Presentation" , CanBeNull = true , DataType = DataType.NVarChar) ]
		[ColumnDeclaration( Name = "Presentation" , DataType = DataType.NVarChar , Length = 100 , Null = true )]
		public string Presentation
		{
			get{ return ΞPresentation; }
			set
			{
				ΞPresentation=value;
			}
		}
		private string ΞPresentation;

		public static Ragtime.Metadata.Field PresentationMetadata { get{ return Metadata.Fields.Get("Presentation"); } }
		[Column("Hidden" , CanBeNull = false , DataType = DataType.Boolean) ]
		[ColumnDeclaration( Name = "Hidden" , DataType = DataType.Boolean )]
		public bool Hidden
		{
			get{ return ΞHidden; }
			set
			{
				ΞHidden=value;
			}
		}
		private bool ΞHidden;

		public static Ragtime.Metadata.Field HiddenMetadata { get{ return Metadata.Fields.Get("Hidden"); } }
		public System.Collections.Generic.List<Ragtime.Log> Log
		{
			get
			{
				if( GetHasValue(0) ) return ΞLog;
				else
				{
					SetHasValue(0,true);
					return ΞLog;
				}
			}
			set
			{
				ΞLog=value;
				SetHasValue(0,true);
			}
		}
		private System.Collections.Generic.List<Ragtime.Log> ΞLog;

		public static Ragtime.Metadata.Field LogMetadata { get{ return Metadata.Fields.Get("Log"); } }
		public System.Collections.Generic.List<IRefObject> Slaves
		{
			get
			{
				if( GetHasValue(1) ) return ΞSlaves;
				else
				{
					DoLoadSlaves( ref ΞSlaves );
					SetHasValue(1,true);
					return ΞSlaves;
				}
			}
			set
			{
				ΞSlaves=value;
				SetHasValue(1,true);
			}
		}
		private System.Collections.Generic.List<IRefObject> ΞSlaves;
		private void DoLoadSlaves( ref System.Collections.Generic.List<IRefObject> value )
		{
			value=Ragtime.RefObject.Slaves.CodeHelper.GetSlaves( Metadata.Id , Ref ).ToList();
		}

		public static Ragtime.Metadata.Field SlavesMetadata { get{ return Metadata.Fields.Get("Slaves"); } }
		[Column("Ver" , CanBeNull = false , DataType = DataType.Guid) ]
		[ColumnDeclaration( Name = "Ver" , DataType = DataType.Guid )]
		public Guid Ver
		{
			get{ return ΞVer; }
			set
			{
				ΞVer=value;
			}
		}
		private Guid ΞVer;

		public static Ragtime.Metadata.Field VerMetadata { get{ return Metadata.Fields.Get("Ver"); } }
		[Column("Killed" , CanBeNull = false , DataType = DataType.Boolean) ]
		[ColumnDeclaration( Name = "Killed" , DataType = DataType.Boolean )]
		public bool Killed
		{
			get{ return ΞKilled; }
			set
			{
				ΞKilled=value;
			}
		}
		private bool ΞKilled;

		public static Ragtime.Metadata.Field KilledMetadata { get{ return Metadata.Fields.Get("Killed"); } }
		[Column("LabelThumbprint" , CanBeNull = false , DataType = DataType.Guid) ]
		[ColumnDeclaration( Name = "LabelThumbprint" , DataType = DataType.Guid )]
		public Guid LabelThumbprint
		{
			get{ return ΞLabelThumbprint; }
			set
			{
				ΞLabelThumbprint=value;
			}
		}
		private Guid ΞLabelThumbprint;

		public static Ragtime.Metadata.Field LabelThumbprintMetadata { get{ return Metadata.Fields.Get("LabelThumbprint"); } }
		[Column("LookupText" , CanBeNull = true , DataType = DataType.NVarChar) ]
		[ColumnDeclaration( Name = "LookupText" , DataType = DataType.NVarChar , Length = 1000 , Null = true )]
		public string LookupText
		{
			get{ return ΞLookupText; }
			set
			{
				ΞLookupText=value;
			}
		}
		private string ΞLookupText;

		public static Ragtime.Metadata.Field LookupTextMetadata { get{ return Metadata.Fields.Get("LookupText"); } }
		[Column("Date" , CanBeNull = false , DataType = DataType.DateTimeOffset) ]
		[ColumnDeclaration( Name = "Date" , DataType = DataType.DateTimeOffset )]
		public DateTimeOffset Date
		{
			get{ return ΞDate; }
			set
			{
				ΞDate=value;
			}
		}
		private DateTimeOffset ΞDate;

		public static Ragtime.Metadata.Field DateMetadata { get{ return Metadata.Fields.Get("Date"); } }
		[Column("Topic" , CanBeNull = true , DataType = DataType.NVarChar) ]
		[ColumnDeclaration( Name = "Topic" , DataType = DataType.NVarChar , Length = 255 , Null = true )]
		public string Topic
		{
			get{ return ΞTopic; }
			set
			{
				ΞTopic=value;
			}
		}
		private string ΞTopic;

		public static Ragtime.Metadata.Field TopicMetadata { get{ return Metadata.Fields.Get("Topic"); } }
		[Column("Text" , CanBeNull = true , DataType = DataType.NVarChar) ]
		[ColumnDeclaration( Name = "Text" , DataType = DataType.NVarChar , Length =2147483647 , Null = true )]
		public string Text
		{
			get{ return ΞText; }
			set
			{
				ΞText=value;
			}
		}
		private string ΞText;

		public static Ragtime.Metadata.Field TextMetadata { get{ return Metadata.Fields.Get("Text"); } }
		[Column("Edition" , CanBeNull = false , DataType = DataType.Int32) ]
		[ColumnDeclaration( Name = "Edition" , DataType = DataType.Int32 )]
		public Int32 Edition
		{
			get{ return ΞEdition; }
			set
			{
				ΞEdition=value;
			}
		}
		private Int32 ΞEdition;

		public static Ragtime.Metadata.Field EditionMetadata { get{ return Metadata.Fields.Get("Edition"); } }
		[Column("ObjectRef" , CanBeNull = false , DataType = DataType.Guid) ]
		[ColumnDeclaration( Name = "ObjectRef" , DataType = DataType.Guid )]
		public Guid ObjectRef
		{
			get{ return ΞObjectRef; }
			set
			{
				ΞObjectRef=value;
			}
		}
		private Guid ΞObjectRef;

		public static Ragtime.Metadata.Field ObjectRefMetadata { get{ return Metadata.Fields.Get("ObjectRef"); } }
		[Column("UserRef" , CanBeNull = false , DataType = DataType.Guid) ]
		[ColumnDeclaration( Name = "UserRef" , DataType = DataType.Guid )]
		public Guid UserRef
		{
			get{ return ΞUserRef; }
			set
			{
				ΞUserRef=value;
			}
		}
		private Guid ΞUserRef;

		public static Ragtime.Metadata.Field UserRefMetadata { get{ return Metadata.Fields.Get("UserRef"); } }
		[Association( ThisKey = "UserRef" , OtherKey = "Ref" , CanBeNull = true )]
		public Ragtime.Security.User User
		{
			get { return CodeHelper.GetCached( UserRef , ref ΞUser ); }
			set { CodeHelper.SetCached( ref ΞUser , value , a => UserRef=a ); }
		}
		private Ragtime.Security.User ΞUser;
		public string UserPresentation { get { return Ragtime.Presentation.Service.Get( Guid.Parse("59326d0b-1eb1-4c24-944c-cd24c2206de4"),UserRef); } }
		[Column("LastModificationDate" , CanBeNull = false , DataType = DataType.DateTimeOffset) ]
		[ColumnDeclaration( Name = "LastModificationDate" , DataType = DataType.DateTimeOffset )]
		public DateTimeOffset LastModificationDate
		{
			get{ return ΞLastModificationDate; }
			set
			{
				ΞLastModificationDate=value;
			}
		}
		private DateTimeOffset ΞLastModificationDate;

		public static Ragtime.Metadata.Field LastModificationDateMetadata { get{ return Metadata.Fields.Get("LastModificationDate"); } }

		//=========================================================

		private bool GetHasValue( int flag )
		{
			return ΞHasValue[ 1<<flag ];
		}
		private void SetHasValue( int flag , bool value=true )
		{
			ΞHasValue[ 1<<flag ]=value;
		}
		private System.Collections.Specialized.BitVector32 ΞHasValue;
		private Traits ΞTraits;

		public static EntityEventHandler<Discussion> OnDeserialized;
		#endregion
		#endregion IRefObject

		//=========================================================
		#region ITable
		//-----------------------------------------------------------
		public static ITable<Discussion> Table()
		{
			return Database.GetTable<Discussion>();
		}
		public static ITable<T> Table<T>() where T : Discussion
		{
			return Database.GetTable<T>();
		}
		public static ITable<Discussion> Table(bool withCalculatedFields)
		{
			return Database.GetTable<Discussion>();
		}
		#endregion ITable

		//=========================================================
		#region IParameters

		//-----------------------------------------------------------
		public static IQueryable<Discussion> ApplyParameters( IQueryable<Discussion> data , Discussion.Parameters parameters )
		{
			parameters.Complete();
			parameters.Validate();
			data=data.Where( parameters.GetFilter<Discussion>() );
			if( !parameters.WithKilled ) data=data.Where( _ => !_.Killed );
			return data;
		}

		//-----------------------------------------------------------
		[Ragtime.Metadata.MetadataAttribute(typeof(Discussion), "Parameters" , true )]

		public class Parameters : Ragtime.Data.Parameters
		{
			#region Значения параметров
			public static Ragtime.Metadata.Parameter.Collection Metadata { get{ return Discussion.Metadata.Parameters; } }

			public bool WithKilled{ get; set; }
			public static Ragtime.Metadata.Parameter WithKilledMetadata { get{ return Metadata.Get("WithKilled"); } }
			#endregion

			//-----------------------------------------------------------
			public override void Complete()
			{
				if( !HasValue("WithKilled") ) WithKilled=false;
			}
			public override void Validate()
			{
				ValidateRequired( Metadata );
			}
			public TableFilter GetFilter<T>()
			{
				return GetFilter<T>(Metadata);
			}
		}
		#endregion IParameters

		//=========================================================
		#region IRuleSet

		//-----------------------------------------------------------
		public static RuleSet GetRuleSet( object _entity )
		{
			var entity = _entity as Discussion;
			var result = new RuleSet();
			if( entity!=null )
			{
				foreach( var a in entity.ΞTraits.GetActive(entity) ) result.Traits[a.TypeId]=a.GetRuleSet();
			}
			result.TurnRecommendedIntoRequired();
			entity?.DoGetRuleSet( result );
			if( entity?.Killed??false ) result.ReadOnly();
			return result;
		}
		private void DoGetRuleSet( RuleSet ruleSet )
		{
			var readOnly=false;
			if( UserRef!=Guid.Empty )
				readOnly=User.Current.Ref!=UserRef || DateTimeOffset.Now-Date>TimeSpan.FromMinutes(5);
			if( readOnly ) ruleSet.ReadOnly();
		}

		//-----------------------------------------------------------
		[System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]

		public class RuleSet : Ragtime.ViewModel.IRuleSet
		{
			public RuleSet()
			{
				Ref.Hidden=true;
				Ref.ReadOnly=false;
				Ref.Required=false;
				Ref.Recommended=false;
				Ref.Disabled=false;
				FamilyRef.Hidden=true;
				FamilyRef.ReadOnly=false;
				FamilyRef.Required=false;
				FamilyRef.Recommended=false;
				FamilyRef.Disabled=false;
				Presentation.Hidden=true;
				Presentation.ReadOnly=true;
				Presentation.Required=false;
				Presentation.Recommended=false;
				Presentation.Disabled=false;
				Hidden.Hidden=true;
				Hidden.ReadOnly=false;
				Hidden.Required=false;
				Hidden.Recommended=false;
				Hidden.Disabled=false;
				Log.Hidden=true;
				Log.ReadOnly=false;
				Log.Required=false;
				Log.Recommended=false;
				Log.Disabled=false;
				Slaves.Hidden=true;
				Slaves.ReadOnly=false;
				Slaves.Required=false;
				Slaves.Recommended=false;
				Slaves.Disabled=false;
				Ver.Hidden=true;
				Ver.ReadOnly=false;
				Ver.Required=false;
				Ver.Recommended=false;
				Ver.Disabled=false;
				Killed.Hidden=true;
				Killed.ReadOnly=true;
				Killed.Required=false;
				Killed.Recommended=false;
				Killed.Disabled=false;
				LabelThumbprint.Hidden=true;
				LabelThumbprint.ReadOnly=false;
				LabelThumbprint.Required=false;
				LabelThumbprint.Recommended=false;
				LabelThumbprint.Disabled=false;
				LookupText.Hidden=false;
				LookupText.ReadOnly=false;
				LookupText.Required=false;
				LookupText.Recommended=false;
				LookupText.Disabled=false;
				Date.Hidden=false;
				Date.ReadOnly=true;
				Date.Required=false;
				Date.Recommended=false;
				Date.Disabled=false;
				Topic.Hidden=false;
				Topic.ReadOnly=false;
				Topic.Required=false;
				Topic.Recommended=false;
				Topic.Disabled=false;
				Text.Hidden=false;
				Text.ReadOnly=false;
				Text.Required=false;
				Text.Recommended=false;
				Text.Disabled=false;
				Edition.Hidden=false;
				Edition.ReadOnly=false;
				Edition.Required=false;
				Edition.Recommended=false;
				Edition.Disabled=false;
				ObjectRef.Hidden=true;
				ObjectRef.ReadOnly=false;
				ObjectRef.Required=false;
				ObjectRef.Recommended=false;
				ObjectRef.Disabled=false;
				User.Hidden=false;
				User.ReadOnly=true;
				User.Required=false;
				User.Recommended=false;
				User.Disabled=false;
				LastModificationDate.Hidden=true;
				LastModificationDate.ReadOnly=false;
				LastModificationDate.Required=false;
				LastModificationDate.Recommended=false;
				LastModificationDate.Disabled=false;
			}
			public readonly Dictionary<Guid,ViewModel.IRuleSet> Traits = new Dictionary<Guid, ViewModel.IRuleSet>();

			public FieldState Ref = new FieldState();
			public FieldState FamilyRef = new FieldState();
			public FieldState Presentation = new FieldState();
			public FieldState Hidden = new FieldState();
			public FieldState Log = new FieldState();
			[JsonIgnore]
			public FieldState Slaves = new FieldState();
			public FieldState Ver = new FieldState();
			public FieldState Killed = new FieldState();
			[JsonIgnore]
			public FieldState LabelThumbprint = new FieldState();
			[JsonIgnore]
			public FieldState LookupText = new FieldState();
			public FieldState Date = new FieldState();
			public FieldState Topic = new FieldState();
			public FieldState Text = new FieldState();
			public FieldState Edition = new FieldState();
			public FieldState ObjectRef = new FieldState();
			public FieldState User = new FieldState();
			public FieldState LastModificationDate = new FieldState();

			public void ForEach( Action<FieldState> action )
			{
				if( action==null ) return;
				action(Ref);
				action(FamilyRef);
				action(Presentation);
				action(Hidden);
				action(Log);
				action(Ver);
				action(Killed);
				action(Date);
				action(Topic);
				action(Text);
				action(Edition);
				action(ObjectRef);
				action(User);
				action(LastModificationDate);
				foreach( var trait in Traits.Values )  trait.ForEach(action);
			}
			public void ReadOnly() => ForEach( a => a.ReadOnly=true );
			public void TurnRecommendedIntoRequired() => ForEach( a => { if( a.Recommended==true ) a.Required=true; } );
		}
		#endregion IRuleSet

		//=========================================================
		#region Методы
		public void MakeNew()
		{
			BeforeMakeNew.Delegate?.Invoke( this );
			var sourceRef = Ref;
			Ref=Guid.Empty;
			FamilyRef=Guid.Empty;
			Killed=false;
			OnMakeNew.Delegate?.Invoke( this , sourceRef );
		}
		//-----------------------------------------------------------
		public static IQueryable<Discussion> Records( bool withKilled , bool withHidden )
		{
			IQueryable<Discussion> q=Table(true);
			if( !withKilled ) q=q.Where( _ => !_.Killed );
			if( !withHidden ) q=q.Where( _ => !_.Hidden );
			return q;
		}
		public static IQueryable<Discussion> Records() { return Records(false,false); }
		public static IQueryable<Discussion> Records( bool withKilled ) { return Records(withKilled,false); }
		//-----------------------------------------------------------
		public void GeneratePresentation()
		{
			this.Presentation=null;
			if( Presentation==null || Presentation=="" ) Presentation=Ref.ToString();
		}
		public static string PresentationOf( Guid @ref , string defaultValue = "(неизвестно)" )
		{
			return Ragtime.Presentation.Service.Get( Guid.Parse("eccdfcc5-4f6e-4db1-9aca-e2dbb82383d4") , @ref ) ?? defaultValue;
		}
		[Init]
		static void ΞPresentationInitΞ()
		{
			var typeId=Guid.Parse("eccdfcc5-4f6e-4db1-9aca-e2dbb82383d4");
			OnMakeNew.Add(( Discussion e , Guid sourceRef ) => e.Presentation = null , "Presentation" , "Numerator" );
			OnComplete.Add( e => e.GeneratePresentation() , "Presentation" , "Numerator" );
			Ragtime.Presentation.Service.RegisterProvider( typeId , RefObject.Presentation.Provider );
			AfterStore.Add( e => Record.Update( e ) , "Presentation" , "Numerator" );
			AfterDelete.Add( ( @ref , getOld ) => Record.Update( typeId , @ref ) , "Presentation" , "Numerator" );
		}
		//-----------------------------------------------------------
		public static Discussion Get( Guid @ref , bool withTableParts = false )
		{
			var result=TryGet( @ref , withTableParts );
			OperationError.ThrowIf( result==null , "C549B6378222.Discussion" , "Discussion не найден." + "Ref=" + @ref );
			return result;
		}
		public static Discussion TryGet( Guid @ref , bool withTableParts = false )
		{
			var result=Records(true,true).Where( _ => _.Ref==@ref ).FirstOrDefault();
			if( result!=null && withTableParts ) result.LoadTableParts();
			return result;
		}
		//-----------------------------------------------------------
		public void Write()
		{
			using( var transaction = Database.Current.EnterTransaction() )
			{
				Complete();
				Calculate();
				Validate();
				Store();
				transaction.Commit();
			}
		}
		public static void Write( IEnumerable<Discussion> records )
		{
			using( var transaction = Database.Current.EnterTransaction() )
			{
				foreach( var record in records )
				{
					record.Complete();
					record.Calculate();
					record.Validate();
				}
				Store( records );
				transaction.Commit();			
			}
		}
		//-----------------------------------------------------------
		public void Complete()
		{
			Ver=Guid.NewGuid();
			OnComplete.Delegate?.Invoke( this );
			DoComplete();
			ApplyRules();
			if( FamilyRef.IsNullOrEmpty() ) FamilyRef=Ref;
		}
		private void DoComplete()
		{
			LastModificationDate=DateTimeOffset.Now;
			if( UserRef.IsNullOrEmpty() ) User=User.GetCurrent();
			else
				CheckCanEdit();
			if( Topic.IsNullOrEmpty() ) Topic=Text;
			Presentation=User.FullName+": "+Topic+": "+Text;
		}
		//-----------------------------------------------------------
		public IEnumerable<string> Calculate( IEnumerable<string> sources = null )
		{
			var result = new HashSet<string>();
			var setResult = new Action<IEnumerable<string>>( value => { foreach( var a in value ) result.Add(a); } );
			OnCalculate.Delegate?.Invoke( this , sources , setResult );
			return result;
		}
		//-----------------------------------------------------------
		public void Validate()
		{
			Discussion old = null;
			Func<Discussion> getOld = () => { if( old==null && Ref!=Guid.Empty ) using( Database.UseMarsClone() ) old=Discussion.TryGet( Ref ); return old; };
			EntityDiff diff = null;
			Func<EntityDiff> getDiff = () => { if( diff==null ) diff=new Discussion.Diff().Get( getOld() , this ); return diff; };
			var ruleSet = GetRuleSet(this);
			var location = "Документ" + ( Presentation==null ? "" : ".\n(" + Presentation + ")" );
			ApplicationError.ThrowIf( ruleSet.Ref.Required==true && Ref.IsNullOrEmpty() , () => "Поле 'Ссылка': значение не указано. Расположение: " + location );
			ApplicationError.ThrowIf( ruleSet.FamilyRef.Required==true && FamilyRef.IsNullOrEmpty() , () => "Поле 'FamilyRef': значение не указано. Расположение: " + location );
			ApplicationError.ThrowIf( ruleSet.Presentation.Required==true && (Presentation?.Trim()??"")=="" , () => "Поле 'Заголовок': значение не указано. Расположение: " + location );
			ApplicationError.ThrowIf( ruleSet.Hidden.Required==true && Hidden.IsNullOrEmpty() , () => "Поле 'Признак скрытой записи': значение не указано. Расположение: " + location );
			ApplicationError.ThrowIf( ruleSet.Ver.Required==true && Ver.IsNullOrEmpty() , () => "Поле 'Ver': значение не указано. Расположение: " + location );
			ApplicationError.ThrowIf( ruleSet.Killed.Required==true && Killed.IsNullOrEmpty() , () => "Поле 'Удалено': значение не указано. Расположение: " + location );
			ApplicationError.ThrowIf( ruleSet.LabelThumbprint.Required==true && LabelThumbprint.IsNullOrEmpty() , () => "Поле 'Отпечаток ярлыка безопасности': значение не указано. Расположение: " + location );
			ApplicationError.ThrowIf( ruleSet.LookupText.Required==true && (LookupText?.Trim()??"")=="" , () => "Поле 'LookupText': значение не указано. Расположение: " + location );
			ApplicationError.ThrowIf( ruleSet.Date.Required==true && Date.IsNullOrEmpty() , () => "Поле 'Создан': значение не указано. Расположение: " + location );
			ApplicationError.ThrowIf( ruleSet.Topic.Required==true && (Topic?.Trim()??"")=="" , () => "Поле 'Тема': значение не указано. Расположение: " + location );
			ApplicationError.ThrowIf( ruleSet.Text.Required==true && (Text?.Trim()??"")=="" , () => "Поле 'Текст': значение не указано. Расположение: " + location );
			ApplicationError.ThrowIf( ruleSet.Edition.Required==true && Edition.IsNullOrEmpty() , () => "Поле 'Редакция документа': значение не указано. Расположение: " + location );
			ApplicationError.ThrowIf( ruleSet.ObjectRef.Required==true && ObjectRef.IsNullOrEmpty() , () => "Поле 'Объект, к которому оставлен комментарий': значение не указано. Расположение: " + location );
			ApplicationError.ThrowIf( ruleSet.User.Required==true && UserRef.IsNullOrEmpty() , () => "Поле 'Автор': значение не указано. Расположение: " + location );
			ApplicationError.ThrowIf( ruleSet.LastModificationDate.Required==true && LastModificationDate.IsNullOrEmpty() , () => "Поле 'Дата последнего изменения': значение не указано. Расположение: " + location );
			OnValidate.Delegate?.Invoke( this , getOld , getDiff );
		}
		//-----------------------------------------------------------
		public void ApplyRules()
		{
			if( Ref.IsNullOrEmpty() ) Ref=DbId.New();
			if( Presentation!=null && Presentation.Length>100 ) Presentation=Presentation.Substring( 0 , 100 );
			if( LookupText!=null && LookupText.Length>1000 ) LookupText=LookupText.Substring( 0 , 1000 );
			if( Date.IsNullOrEmpty() ) Date=DateUtils.ClientNow;
			if( Topic!=null && Topic.Length>255 ) Topic=Topic.Substring( 0 , 255 );
			if( LastModificationDate.IsNullOrEmpty() ) LastModificationDate=DateUtils.ClientNow;
			LabelThumbprint=Guard.CreateLabel( this );
			OnApplyRules.Delegate?.Invoke( this );
		}
		//-----------------------------------------------------------
		public void Store()
		{
			using( var transaction = Database.Current.EnterTransaction() )
			{
				ΞPreStore();
				BeforeStore.Delegate?.Invoke(this);
				Database.InsertOrReplace( this );				
				WriteLog();
				AfterStore.Delegate?.Invoke(this);
				transaction.Commit();
			}
			Signal.Notify( Metadata.Id , FamilyRef , Ver );
		}
		public static void Store( IEnumerable<Discussion> records )
		{
			using( var transaction = Database.Current.EnterTransaction() )
			{
				foreach( var record in records )
				{
					record.ΞPreStore();
					BeforeStore.Delegate?.Invoke(record);
				}
				Database.Merge( records , 0 );
				WriteLog( records );
				foreach( var record in records ) AfterStore.Delegate?.Invoke(record);
				transaction.Commit();
			}
			foreach( var record in records ) Signal.Notify( Metadata.Id , record.FamilyRef , record.Ver );
		}
		//-----------------------------------------------------------
		private void ΞPreStore()
		{
			if( Presentation!=null && Presentation.Length>100 ) Presentation=Presentation.Substring( 0 , 100 );
			if( LookupText!=null && LookupText.Length>1000 ) LookupText=LookupText.Substring( 0 , 1000 );
			if( Topic!=null && Topic.Length>255 ) Topic=Topic.Substring( 0 , 255 );
			
		}
		//-----------------------------------------------------------
		public static void Delete( Guid @ref )
		{
			Discussion old;
			using( Database.UseMarsClone() ) old=TryGet( @ref );
			Delete( @ref , () => old );
		}
		static void Delete( Guid @ref , Func<Discussion> getOld )
		{
			using( var transaction = Database.Current.EnterTransaction() )
			{
				BeforeDelete.Delegate?.Invoke( @ref , getOld );
				_Delete( @ref );
				AfterDelete.Delegate?.Invoke( @ref , getOld );
				transaction.Commit();
			}
		}
		static void _Delete( Guid @ref )
		{
			Table().Where( _ => _.Ref==@ref ).Delete();
		}
		void IRefObject._Delete() => _Delete(Ref);
		public void Delete() => Delete( Ref , () => this );
		//-----------------------------------------------------------
		public void Kill()
		{
			using( var transaction = Database.Current.EnterTransaction() )
			{
				BeforeKill.Delegate?.Invoke(this);
				DoBeforeKill();
				Killed=true;
				Store();
				AfterKill.Delegate?.Invoke(this);
				transaction.Commit();
			}
		}
		private void DoBeforeKill()
		{
			CheckCanEdit();
		}
		//-----------------------------------------------------------
		public void Revive()
		{
			OperationError.ThrowIf( !Killed , "407823092DCC" , "Запись не помечена как удаленная" );
			using( var transaction = Database.Current.EnterTransaction() )
			{
				BeforeRevive.Delegate?.Invoke(this);
				Killed=false;
				Write();
				AfterRevive.Delegate?.Invoke(this);
				transaction.Commit();
			}
		}
		//-----------------------------------------------------------
		public void Present()
		{
		}
		//-----------------------------------------------------------
		public void WriteLog() => Ragtime.RefObject.Log.CodeHelper.WriteLog( this );
		public static void WriteLog( IEnumerable<Discussion> records ) => Ragtime.RefObject.Log.CodeHelper.WriteLog( records , Metadata );
		public void AddLog( Ragtime.Log logRecord ) => Ragtime.RefObject.Log.CodeHelper.AddLog( this , logRecord );
		public Ragtime.Log AddLog( Action<Ragtime.Log> init ) => Ragtime.RefObject.Log.CodeHelper.AddLog( this , init );
		public Ragtime.Log[] GetLog( string op=null ) => Ragtime.RefObject.Log.CodeHelper.GetLog( this , op );
		
		Guid IReferencable.TypeId { get => GetMetadata().Id; }
		public IEnumerable<object> GetTablePart( string name )
		{
			switch( name )
			{
				default:
				throw new OperationError( "18E98E730B62" , "Табличная часть не найдена: " + name );
			}
		}
		public void RemoveEmptyLinesFromTableParts()
		{
		}
		public void LoadTableParts()
		{
		}
		public void LinkTableParts( bool finalize )
		{
		}
		#endregion Методы

		//=========================================================
		#region Инициализация
		[Init]
		static void ΞApiInitΞ()
		{
			Ref<Discussion>.Initialize();
			Ragtime.Array<Ragtime.Ref<Discussion>>.Initialize();
			OnDeserialized+=e => e.LinkTableParts(true);
		}
		[OnDeserialized]
		private void ΞOnDeserializedΞ( StreamingContext context )
		{
			OnDeserialized?.Invoke(this);
		}
		#endregion Инициализация

		//=========================================================
		#region Guard

		public static UnsecuredGuard Guard { get { return new UnsecuredGuard(); } }
		IGuard IRefObject.Guard { get { return Guard; } }
		public static IQueryable<Discussion> PermittedRecords( bool withKilled ) => Guard.Permitted( Records(withKilled) , _ => _.LabelThumbprint , null );
		public static IQueryable<Discussion> PermittedRecords() => PermittedRecords(false);
		#endregion Guard

		//=========================================================
		#region IFolder
		bool IRefObject.IsFolder { get { return false; } set {} }
		#endregion IFolder

		#region IFullTextLookup
		public void GenerateLookupText()
		{
			var fullText = new FullTextBuilder();
			fullText.Add( Presentation , false );
			LookupText=fullText.Build();
		}
		[Init]
		public static void ΞFullTextLookupInitΞ()
		{
			OnMakeNew.Add( ( Discussion e , Guid sourceRef ) => e.LookupText = null , "FullText" , "Presentation" );
			OnComplete.Add( e =>
				{
					e.GenerateLookupText();
				} , "FullText" , "Presentation" );
		}
		#endregion

		//=========================================================
		#region Traits
		public T GetTrait<T>( bool create = false ) where T : ITrait  => ΞTraits.Get<T>(this,create);
		public IEnumerable<ITrait> GetTraits() => ΞTraits.GetActive(this);
		public void SetTrait<T>( T value ) where T : ITrait => ΞTraits.Set( this , value );
		public void RemoveTrait<T>() => ΞTraits.Remove<T>();
		ref Traits IRefObject.Traits { get { return ref ΞTraits; }  }
		public static void OnQueryTrait<T>( Func<Discussion,T> handler ) where T : ITrait => Traits.SetQueryTraitHandle( typeof(Discussion) , typeof(T) , a => handler( a as Discussion ) );
		//------------
		[Init]
		public static void ΞTraitsInitΞ()
		{
			var type = typeof(Discussion);
			if( !Trait.Exists( type ) ) return;
			BeforeMakeNew+=e => e.ΞTraits.GetAll(e,true);
			OnMakeNew+=( owner , sourceRef ) => Trait.CodeHelper.MakeNew(owner,sourceRef);
			OnComplete+=owner => Trait.CodeHelper.Complete(owner);
			OnCalculate+=( owner , sources , result ) => Trait.CodeHelper.Calculate(owner,sources,result);
			OnValidate+=( owner , old , diff ) => Trait.CodeHelper.Validate(owner);
			OnApplyRules+=owner => Trait.CodeHelper.ApplyRules(owner);
			BeforeStore+=owner => Trait.CodeHelper.BeforeStore(owner);
			AfterStore+=owner => Trait.CodeHelper.Store(owner);
			BeforeDelete+=( ownerRef , getOld ) => Trait.CodeHelper.BeforeDelete( type , ownerRef , getOld );
			AfterDelete+=( ownerRef , getOld ) => Trait.CodeHelper.Delete( type , ownerRef , getOld );
			BeforeKill+=owner => Trait.CodeHelper.BeforeKill(owner);
			AfterKill+=owner => Trait.CodeHelper.AfterKill(owner);
			BeforeRevive+=owner => Trait.CodeHelper.BeforeRevive(owner);
			AfterRevive+=owner => Trait.CodeHelper.AfterRevive(owner);
		}
		#endregion Traits

		#region Slaves
		public static IEnumerable<IRefObject> GetSlaves( Guid masterTypeId , Guid masterRef ) => null;
		public static Guid[] GetSlaveRefs( Guid masterTypeId , Guid masterRef ) => null;
		public static TypedRef GetMaster( Guid @ref ) { return new TypedRef(); }
		[Init]
		static void ΞSlavesInitΞ()
		{
			AfterStore.Add( e => { if( e.GetHasValue(1) ) Ragtime.RefObject.Slaves.CodeHelper.StoreSlaves( e.Slaves , e.Ref );} );
			AfterDelete.Add( (@ref,getOld) => { Ragtime.RefObject.Slaves.CodeHelper.DeleteSlaves<Discussion>( Metadata.Id , @ref ); });
			AfterKill.Add( e =>  { Ragtime.RefObject.Slaves.CodeHelper.KillSlaves<Discussion>( Metadata.Id , e.Ref ); e.ΞSlaves=null; e.SetHasValue(1,false);} );
			AfterRevive.Add( e =>  { Ragtime.RefObject.Slaves.CodeHelper.ReviveSlaves<Discussion>( Metadata.Id , e.Ref ); e.ΞSlaves=null; e.SetHasValue(1,false);} );
			BeforeMakeNew.Add( e => { e.Slaves=e.Slaves; } );
			OnMakeNew.Add( (e,sourceRef) => { foreach( var slave in e.Slaves ) { slave.MakeNew(); } } ); 
		}
		#endregion Slaves
		public static Event<EntityEventHandler<Discussion>> BeforeMakeNew=new Event<EntityEventHandler<Discussion>>();
		public static Event<NewEventHandler<Guid,Discussion>> OnMakeNew=new Event<NewEventHandler<Guid,Discussion>>();
		public static Event<EntityEventHandler<Discussion>> OnComplete=new Event<EntityEventHandler<Discussion>>();
		public static Event<Ragtime.Calculation.CalculationEventHandler<Discussion>> OnCalculate=new Event<Ragtime.Calculation.CalculationEventHandler<Discussion>>();
		public static Event<ValidateEventHandler<Discussion>> OnValidate=new Event<ValidateEventHandler<Discussion>>();
		public static Event<EntityEventHandler<Discussion>> OnApplyRules=new Event<EntityEventHandler<Discussion>>();
		public static Event<EntityEventHandler<Discussion>> BeforeStore=new Event<EntityEventHandler<Discussion>>();
		public static Event<EntityEventHandler<Discussion>> AfterStore=new Event<EntityEventHandler<Discussion>>();
		public static Event<DeleteEventHandler<Guid,Discussion>> BeforeDelete=new Event<DeleteEventHandler<Guid,Discussion>>();
		public static Event<DeleteEventHandler<Guid,Discussion>> AfterDelete=new Event<DeleteEventHandler<Guid,Discussion>>();
		public static Event<EntityEventHandler<Discussion>> BeforeKill=new Event<EntityEventHandler<Discussion>>();
		public static Event<EntityEventHandler<Discussion>> AfterKill=new Event<EntityEventHandler<Discussion>>();
		public static Event<EntityEventHandler<Discussion>> BeforeRevive=new Event<EntityEventHandler<Discussion>>();
		public static Event<EntityEventHandler<Discussion>> AfterRevive=new Event<EntityEventHandler<Discussion>>();
		public static Event<StoreSlaveEventHandler<Guid>> AfterStoreSlave=new Event<StoreSlaveEventHandler<Guid>>();

		//=========================================================
		#region Exchange

		#region IExportable
		Metadata.IMetadataObject Ragtime.ImportExport.IExportable.Metadata { get { return Metadata; } }
		string Ragtime.ImportExport.IExportable.GetKey() => $@"{Metadata.FullName}[{Ref}]";
		string Ragtime.ImportExport.IExportable.Title { get => Metadata.Ui.Caption + " - " + Presentation; }
		void Ragtime.ImportExport.IExportable.Validate() => ImportExport.CodeHelper.ExportValidate(this);
		IEnumerable<Ragtime.ImportExport.IExportable> Ragtime.ImportExport.IExportable.GetSlaves() => Slaves.Cast<Ragtime.ImportExport.IExportable>();
		#endregion IExportable

		#region IImportable
		string Ragtime.ImportExport.IImportable.GetKey() => $@"{Metadata.FullName}[{Ref}]";
		string Ragtime.ImportExport.IImportable.Title { get => Metadata.Ui.Caption + " - " + Presentation; }
		bool Ragtime.ImportExport.IImportable.Prepare( JObject data ) => ImportExport.CodeHelper.ImportPrepare( this , data );
		void Ragtime.ImportExport.IImportable.Write() => Write();
		void Ragtime.ImportExport.IImportable.Delete( JObject data ) => ImportExport.CodeHelper.ImportDelete( this , data );
		#endregion IImportable

		#endregion Exchange
	}
}
