using System;
using System.Linq;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data;
using System.Runtime.Serialization;
using System.Linq.Expressions;
using LinqToDB;
using LinqToDB.Mapping;
using LinqToDB.Linq;
using LinqToDB.Data;
using Ragtime;
using Ragtime.Client;
using Ragtime.ViewModel;
using Ragtime.Data;
using Ragtime.RefObject;
using Ragtime.Security;
using Ragtime.StateModel;
using Ragtime.Metadata;
using Ragtime.Data.Hierarchy;
using Ragtime.TableViewer;
using Ragtime.BusinessAnalisys.Schema;

using Ragtime.BusinessAnalisys;

namespace Ragtime.BusinessAnalisys
{
    [TableAttribute( "Ragtime_BusibessAnalisys_BusinessProcess" , IsColumnAttributeRequired = true )]
    [Ragtime.Metadata.MetadataLocation("Ragtime.BusinessAnalisys", "Ragtime.BusinessAnalisys.BusinessProcess", "Ragtime.BusinessAnalisys.BusinessProcess", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\BusinessAnalisys\\Ragtime.BusinessAnalisys\\Src\\BusinessProcess\\BusinessProcess.metadata")]
    [Ragtime.Metadata.MetadataItem( typeof( BusinessProcess ), "3a3a116d-f9eb-43df-b167-1450fddea4e0", "" )]
    [System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
    [Ragtime.Metadata.MetadataAttribute("H4sIAAAAAAAACqVWzU7bQBB+lZXvSQgJtJWMUWgIRCoFhdArWuwNuDg2WttAeiogtZWKVJVeUKtSqZdeeoCoEeEvvML6SfoKnV2vndgkINEL8e7OzDfzfbOz/L26Vad3mxbaJtQ1HXtKyWfHFERs3TFMe31K8b1G5qkyrak10lhce010T1OrhlYoFUr5/GQ5U3k2O5MpFsqVzEx+8kkmX5wYq5TLs6Xi7JiaA0P1JW4SdwvrRKvhdc9skuyM75o2cd2SjS3Tbblqrm8jzLXIYok6OvyEBpq67DkUrxPEV1OKDLfKjdcGwq2mvBWU09Syo2vsM+uyc3bDOsFeht0Gb1kveMcXwZ6a4wbqiome4y1P8HCPtRJZLVk+xda9tsFHBVV1HrCBUQNndGc9zGjeJBRTfaOlVT3ShOyNimMZoIKa6x+pdYr1zXnThcpbmkd9ouYSW+qKS0qeh/WNJrE9V5qkNrnRrGHyjAcs4h11meg+Nb0WmvMxNaaUFIFiV+RcMYllSPr5XwXVW1vw7XoUmkVBK2a2z993dgqctOHvDbDTUZCUL7tsvgGf8YkJReiCaqSJ6aYLLsfBHrtlPXYVHLLz4AAY3AcGPyH2k52wb+w3+8pOEPsD57DXZdesA7F7EQbfvIVPHuEyi9gxu4YtCHkKlj12gdjZoEw9MOyAVKcgVZd1+Slfxphgiha3QAlejyg/J+pP0rBEiQskS6O7JaKabxE3W23UHeeFw29Unfq2jj1yh9EYDK5axOycbxqC13nTMAhow+Ub7Rm5jbpq2QHLOFf45ZEb2HJJH8sewFqG+siCYxBLfkvcMsUNT0GvsOXDCuaG2IgcE93wS5AbqtVll+K04tAd0XALeJMI1xrBRktAQpfbrmhQiZW2qVCnGWdQd6DmcD+B+gUu4j7HfCAmdDofbUOixieJuD/4FYfuuwz2+wTFHSE9JC35+3zTLEhnWctLsiNvacmynJ2E/kOLSbqHxcT5jCIpTKgtBLpkpw9Gr9rb0E3G0PjxWQLhJPgAop/x6HBFE3DdB+GkGEPA5El66qDgfbrZUhJJFqRA46ObJi1PSfd8bD1CmMgxrELi8xqig0QGR4KePcgCxlKbT7wOuxDrdjhKR8GIwAnCBqAeTVeUo+SrMCxbkePN8GzvY2sQJ24eCVS8k2yHj/Oe0KctJzV8hS8FB4bBDwvxLsABzP1HSFUNs4Ac+j0u9/7zDs3Aw113UrMmEXqYREehOsEBlHvICeZvFlwmICE4CN+lwflctQ2ye/ddEM8FvLHJR4Y79/+x+wcrws0CDQoAAA==", true)]
    public partial class BusinessProcess : 
        Ragtime.BusinessAnalisys.Securty.IGuardedObject,
        Ragtime.RefObject.IRefObject,
        Ragtime.RefObject.IReferencable,
        Ragtime.Security.IAny,
        Ragtime.RefObject.IHasEditions,
        Ragtime.RefObject.IHasHistory,
        Ragtime.StateModel.IHasStateModel,
        Ragtime.Data.IHasHierarchy,
        Ragtime.Data.IHasHierarchy<BusinessProcess>,
        Ragtime.RefObject.IHasFulltextLookup
    {
        
        private System.Guid ΞRef;
        private System.Guid ΞFamilyRef;
        private System.String ΞPresentation;
        private System.Boolean ΞHidden;
        private System.Collections.Generic.List<Ragtime.Log> ΞLog;
        private System.Collections.Generic.List<Ragtime.RefObject.IRefObject> ΞSlaves;
        private System.Guid ΞVer;
        private System.Boolean ΞKilled;
        private System.Int32 ΞAttachmentsCount;
        private System.Guid ΞParentRef;
        private Ragtime.BusinessAnalisys.BusinessProcess ΞParent;
        private System.Boolean ΞIsFolder;
        private System.Boolean ΞCanHaveChildren;
        private System.Guid ΞLabelThumbprint;
        private System.Int32 ΞEdition;
        private System.DateTimeOffset ΞCreateEditionDate;
        private System.Guid ΞCreateEditionUserRef;
        private Ragtime.Security.User ΞCreateEditionUser;
        private System.Boolean ΞIsOldEdition;
        private System.Guid ΞDraftRef;
        private System.Boolean ΞHasDraft;
        private Ragtime.BusinessAnalisys.BusinessProcessState Ξ_State;
        private System.Guid ΞCreateUserRef;
        private Ragtime.Security.User ΞCreateUser;
        private System.DateTimeOffset ΞCreateDate;
        private System.Guid ΞModifyUserRef;
        private Ragtime.Security.User ΞModifyUser;
        private System.DateTimeOffset ΞModifyDate;
        private System.String ΞLookupText;
        private System.String ΞName;
        private System.Guid ΞOperationRef;

        System.Collections.Specialized.BitVector32 ΞHasValue = new System.Collections.Specialized.BitVector32();

        public static Ragtime.Metadata.RefObject Metadata => Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.RefObject>( typeof( BusinessProcess ), true );

        public Ragtime.Metadata.RefObject GetMetadata() => Metadata;

        [ColumnAttribute( "Ref", CanBeNull = false, IsPrimaryKey = true, PrimaryKeyOrder = 0, DataType = DataType.Guid )]
        [Ragtime.Data.ColumnDeclarationAttribute( Name = "Ref", DataType = DataType.Guid )]
        public System.Guid Ref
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

        private void DoAfterChangeRef(System.Guid value)
        {
            LinkTableParts(false);
        }

        public static Metadata.Field RefMetadata => Metadata.Fields.Get( "Ref" );

        public static Metadata.Field FamilyRefMetadata => Metadata.Fields.Get( "FamilyRef" );
        
        [ColumnAttribute( "FamilyRef", CanBeNull = false, DataType = DataType.Guid )]
        [Ragtime.Data.ColumnDeclarationAttribute( Name = "FamilyRef", DataType = DataType.Guid )]
        public System.Guid FamilyRef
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

        public static Metadata.Field PresentationMetadata => Metadata.Fields.Get( "Presentation" );
        
        [ColumnAttribute( "Presentation", CanBeNull = true, DataType = DataType.NVarChar )]
        [Ragtime.Data.ColumnDeclarationAttribute( Name = "Presentation", DataType = DataType.NVarChar, Length = 255, Null = true )]
        public System.String Presentation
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

        public static Metadata.Field HiddenMetadata => Metadata.Fields.Get( "Hidden" );
        
        [ColumnAttribute( "Hidden", CanBeNull = false, DataType = DataType.Boolean )]
        [Ragtime.Data.ColumnDeclarationAttribute( Name = "Hidden", DataType = DataType.Boolean )]
        public System.Boolean Hidden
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

        public static Metadata.Field LogMetadata => Metadata.Fields.Get( "Log" );
        
        public System.Collections.Generic.List<Ragtime.Log> Log
        {
            get
            {
                if( GetHasValue( 0 ) ) return ΞLog;
                SetHasValue( 0 );
                return ΞLog;
            }
            set
            {
                ΞLog = value;
                SetHasValue( 0 );
            }
        }

        public static Metadata.Field SlavesMetadata => Metadata.Fields.Get( "Slaves" );
        
        public System.Collections.Generic.List<Ragtime.RefObject.IRefObject> Slaves
        {
            get
            {
               if( GetHasValue( 1 ) ) return ΞSlaves;
               DoLoadSlaves( ref ΞSlaves );
               SetHasValue( 1 );
               return ΞSlaves;
            }
            set
            {
                ΞSlaves = value;
                SetHasValue( 1 );
            }
        }

        private void DoLoadSlaves( ref System.Collections.Generic.List<Ragtime.RefObject.IRefObject> value )
        {
            value = Ragtime.RefObject.Slaves.CodeHelper.GetSlaves( Metadata.Id, this.Ref ).ToList();
        }

        public static Metadata.Field VerMetadata => Metadata.Fields.Get( "Ver" );
        
        [ColumnAttribute( "Ver", CanBeNull = false, DataType = DataType.Guid )]
        [Ragtime.Data.ColumnDeclarationAttribute( Name = "Ver", DataType = DataType.Guid )]
        public System.Guid Ver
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

        public static Metadata.Field KilledMetadata => Metadata.Fields.Get( "Killed" );
        
        [ColumnAttribute( "Killed", CanBeNull = false, DataType = DataType.Boolean )]
        [Ragtime.Data.ColumnDeclarationAttribute( Name = "Killed", DataType = DataType.Boolean )]
        public System.Boolean Killed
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

        public static Metadata.Field AttachmentsCountMetadata => Metadata.Fields.Get( "AttachmentsCount" );
        
        public System.Int32 AttachmentsCount
        {
            get
            {
               if( GetHasValue( 2 ) ) return ΞAttachmentsCount;
               DoLoadAttachmentsCount( ref ΞAttachmentsCount );
               SetHasValue( 2 );
               return ΞAttachmentsCount;
            }
            set
            {
                ΞAttachmentsCount = value;
                SetHasValue( 2 );
            }
        }

        private void DoLoadAttachmentsCount( ref System.Int32 value )
        {
            value = Ragtime.RefObject.Attachment.GetCount( this.Ref );
        }

        public static Metadata.Field ParentRefMetadata => Metadata.Fields.Get( "ParentRef" );
        
        [ColumnAttribute( "ParentRef", CanBeNull = false, DataType = DataType.Guid )]
        [Ragtime.Data.ColumnDeclarationAttribute( Name = "ParentRef", DataType = DataType.Guid )]
        public System.Guid ParentRef
        {
            get
            {
                return ΞParentRef;
            }
            set
            {
                ΞParentRef = value;
            }
        }

        public static Metadata.Field ParentMetadata => Metadata.Fields.Get( "Parent" );
        
        [Association( ThisKey = "ParentRef", OtherKey = "Ref", CanBeNull = true )]
        public Ragtime.BusinessAnalisys.BusinessProcess Parent
        {
            get
            {
                return CodeHelper.GetCached( ParentRef, ref ΞParent );
            }
            set
            {
                CodeHelper.SetCached( ref ΞParent, value, a => ParentRef = a );
            }
        }

        public String ParentPresentation => Ragtime.Presentation.Service.Get( System.Guid.Parse( "3a3a116d-f9eb-43df-b167-1450fddea4e0" ), ParentRef );

        public static Metadata.Field IsFolderMetadata => Metadata.Fields.Get( "IsFolder" );
        
        [ColumnAttribute( "IsFolder", CanBeNull = false, DataType = DataType.Boolean )]
        [Ragtime.Data.ColumnDeclarationAttribute( Name = "IsFolder", DataType = DataType.Boolean )]
        public System.Boolean IsFolder
        {
            get
            {
                return ΞIsFolder;
            }
            set
            {
                ΞIsFolder = value;
            }
        }

        public static Metadata.Field CanHaveChildrenMetadata => Metadata.Fields.Get( "CanHaveChildren" );
        
        [ColumnAttribute( "CanHaveChildren", CanBeNull = false, DataType = DataType.Boolean )]
        [Ragtime.Data.ColumnDeclarationAttribute( Name = "CanHaveChildren", DataType = DataType.Boolean )]
        public System.Boolean CanHaveChildren
        {
            get
            {
                return ΞCanHaveChildren;
            }
            set
            {
                ΞCanHaveChildren = value;
            }
        }

        public static Metadata.Field LabelThumbprintMetadata => Metadata.Fields.Get( "LabelThumbprint" );
        
        [ColumnAttribute( "LabelThumbprint", CanBeNull = false, DataType = DataType.Guid )]
        [Ragtime.Data.ColumnDeclarationAttribute( Name = "LabelThumbprint", DataType = DataType.Guid )]
        public System.Guid LabelThumbprint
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

        public static Metadata.Field EditionMetadata => Metadata.Fields.Get( "Edition" );
        
        [ColumnAttribute( "Edition", CanBeNull = false, DataType = DataType.Int32 )]
        [Ragtime.Data.ColumnDeclarationAttribute( Name = "Edition", DataType = DataType.Int32, ExplicitDefault = "1" )]
        public System.Int32 Edition
        {
            get
            {
                return ΞEdition;
            }
            set
            {
                ΞEdition = value;
            }
        }

        public static Metadata.Field CreateEditionDateMetadata => Metadata.Fields.Get( "CreateEditionDate" );
        
        [ColumnAttribute( "CreateEditionDate", CanBeNull = false, DataType = DataType.DateTimeOffset )]
        [Ragtime.Data.ColumnDeclarationAttribute( Name = "CreateEditionDate", DataType = DataType.DateTimeOffset )]
        public System.DateTimeOffset CreateEditionDate
        {
            get
            {
                return ΞCreateEditionDate;
            }
            set
            {
                ΞCreateEditionDate = value;
            }
        }

        public static Metadata.Field CreateEditionUserRefMetadata => Metadata.Fields.Get( "CreateEditionUserRef" );
        
        [ColumnAttribute( "CreateEditionUserRef", CanBeNull = false, DataType = DataType.Guid )]
        [Ragtime.Data.ColumnDeclarationAttribute( Name = "CreateEditionUserRef", DataType = DataType.Guid )]
        public System.Guid CreateEditionUserRef
        {
            get
            {
                return ΞCreateEditionUserRef;
            }
            set
            {
                ΞCreateEditionUserRef = value;
            }
        }

        public static Metadata.Field CreateEditionUserMetadata => Metadata.Fields.Get( "CreateEditionUser" );
        
        [Association( ThisKey = "CreateEditionUserRef", OtherKey = "Ref", CanBeNull = true )]
        public Ragtime.Security.User CreateEditionUser
        {
            get
            {
                return CodeHelper.GetCached( CreateEditionUserRef, ref ΞCreateEditionUser );
            }
            set
            {
                CodeHelper.SetCached( ref ΞCreateEditionUser, value, a => CreateEditionUserRef = a );
            }
        }

        public String CreateEditionUserPresentation => Ragtime.Presentation.Service.Get( System.Guid.Parse( "59326d0b-1eb1-4c24-944c-cd24c2206de4" ), CreateEditionUserRef );

        public static Metadata.Field IsOldEditionMetadata => Metadata.Fields.Get( "IsOldEdition" );
        
        public System.Boolean IsOldEdition
        {
            get
            {
                if( GetHasValue( 3 ) ) return ΞIsOldEdition;
				SetHasValue( 3 );
				return ΞIsOldEdition;
            }
            set
            {
                ΞIsOldEdition = value;
                SetHasValue( 3 );
            }
        }

        public static Metadata.Field DraftRefMetadata => Metadata.Fields.Get( "DraftRef" );
        
        [ColumnAttribute( "DraftRef", CanBeNull = false, DataType = DataType.Guid )]
        [Ragtime.Data.ColumnDeclarationAttribute( Name = "DraftRef", DataType = DataType.Guid )]
        public System.Guid DraftRef
        {
            get
            {
                return ΞDraftRef;
            }
            set
            {
                ΞDraftRef = value;
            }
        }

        public static Metadata.Field HasDraftMetadata => Metadata.Fields.Get( "HasDraft" );
        
        [ColumnAttribute( "HasDraft", CanBeNull = false, DataType = DataType.Boolean )]
        [Ragtime.Data.ColumnDeclarationAttribute( Name = "HasDraft", DataType = DataType.Boolean )]
        public System.Boolean HasDraft
        {
            get
            {
                return ΞHasDraft;
            }
            set
            {
                ΞHasDraft = value;
            }
        }

        public static Metadata.Field _StateMetadata => Metadata.Fields.Get( "_State" );
        
        [ColumnAttribute( "State", CanBeNull = false, DataType = DataType.Int16 )]
        [Ragtime.Data.ColumnDeclarationAttribute( Name = "State", DataType = DataType.Int16 )]
        public Ragtime.BusinessAnalisys.BusinessProcessState _State
        {
            get
            {
                return Ξ_State;
            }
            set
            {
                Ξ_State = value;
            }
        }

        public String _StatePresentation => Ragtime.Presentation.Service.Get( new System.Guid("bc761978-9956-25fb-1122-e4b593083d48"), _State );

        public static Metadata.Field CreateUserRefMetadata => Metadata.Fields.Get( "CreateUserRef" );
        
        [ColumnAttribute( "CreateUserRef", CanBeNull = false, DataType = DataType.Guid )]
        [Ragtime.Data.ColumnDeclarationAttribute( Name = "CreateUserRef", DataType = DataType.Guid )]
        public System.Guid CreateUserRef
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

        public static Metadata.Field CreateUserMetadata => Metadata.Fields.Get( "CreateUser" );
        
        [Association( ThisKey = "CreateUserRef", OtherKey = "Ref", CanBeNull = true )]
        public Ragtime.Security.User CreateUser
        {
            get
            {
                return CodeHelper.GetCached( CreateUserRef, ref ΞCreateUser );
            }
            set
            {
                CodeHelper.SetCached( ref ΞCreateUser, value, a => CreateUserRef = a );
            }
        }

        public String CreateUserPresentation => Ragtime.Presentation.Service.Get( System.Guid.Parse( "59326d0b-1eb1-4c24-944c-cd24c2206de4" ), CreateUserRef );

        public static Metadata.Field CreateDateMetadata => Metadata.Fields.Get( "CreateDate" );
        
        [ColumnAttribute( "CreateDate", CanBeNull = false, DataType = DataType.DateTimeOffset )]
        [Ragtime.Data.ColumnDeclarationAttribute( Name = "CreateDate", DataType = DataType.DateTimeOffset )]
        public System.DateTimeOffset CreateDate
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

        public static Metadata.Field ModifyUserRefMetadata => Metadata.Fields.Get( "ModifyUserRef" );
        
        [ColumnAttribute( "ModifyUserRef", CanBeNull = false, DataType = DataType.Guid )]
        [Ragtime.Data.ColumnDeclarationAttribute( Name = "ModifyUserRef", DataType = DataType.Guid )]
        public System.Guid ModifyUserRef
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

        public static Metadata.Field ModifyUserMetadata => Metadata.Fields.Get( "ModifyUser" );
        
        [Association( ThisKey = "ModifyUserRef", OtherKey = "Ref", CanBeNull = true )]
        public Ragtime.Security.User ModifyUser
        {
            get
            {
                return CodeHelper.GetCached( ModifyUserRef, ref ΞModifyUser );
            }
            set
            {
                CodeHelper.SetCached( ref ΞModifyUser, value, a => ModifyUserRef = a );
            }
        }

        public String ModifyUserPresentation => Ragtime.Presentation.Service.Get( System.Guid.Parse( "59326d0b-1eb1-4c24-944c-cd24c2206de4" ), ModifyUserRef );

        public static Metadata.Field ModifyDateMetadata => Metadata.Fields.Get( "ModifyDate" );
        
        [ColumnAttribute( "ModifyDate", CanBeNull = false, DataType = DataType.DateTimeOffset )]
        [Ragtime.Data.ColumnDeclarationAttribute( Name = "ModifyDate", DataType = DataType.DateTimeOffset )]
        public System.DateTimeOffset ModifyDate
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

        public static Metadata.Field LookupTextMetadata => Metadata.Fields.Get( "LookupText" );
        
        [ColumnAttribute( "LookupText", CanBeNull = true, DataType = DataType.NVarChar )]
        [Ragtime.Data.ColumnDeclarationAttribute( Name = "LookupText", DataType = DataType.NVarChar, Length = 1000, Null = true )]
        public System.String LookupText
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

        public static Metadata.Field NameMetadata => Metadata.Fields.Get( "Name" );
        
        [ColumnAttribute( "Name", CanBeNull = true, DataType = DataType.NVarChar )]
        [Ragtime.Data.ColumnDeclarationAttribute( Name = "Name", DataType = DataType.NVarChar, Length = 255, Null = true )]
        public System.String Name
        {
            get
            {
                return ΞName;
            }
            set
            {
                ΞName = value;
            }
        }

        public static Metadata.Field OperationRefMetadata => Metadata.Fields.Get( "OperationRef" );
        
        [ColumnAttribute( "OperationRef", CanBeNull = false, DataType = DataType.Guid )]
        [Ragtime.Data.ColumnDeclarationAttribute( Name = "OperationRef", DataType = DataType.Guid )]
        public System.Guid OperationRef
        {
            get
            {
                return ΞOperationRef;
            }
            set
            {
                ΞOperationRef = value;
            }
        }

        private Operation ΞOperation;
        
        public static Metadata.Field OperationMetadata => Metadata.Fields.Get( "Operation" );
        
        public Operation Operation
        {
            get
            {
               if( GetHasValue( 4 ) ) return ΞOperation;
               DoLoadOperation( ref ΞOperation );
               SetHasValue( 4 );
               return ΞOperation;
            }
            set
            {
                ΞOperation = value;
                SetHasValue( 4 );
            }
        }

        private void DoLoadOperation( ref Operation value )
        {
            if( !IsFolder )
            {
                value = null;
                if( OperationRef != Guid.Empty ) value = Operation.TryGet( OperationRef );
                if( value == null )
                {
                    value = new Operation();
                    value.Process = this;
                }
                value.Type = ElementType.BusinessProcess;
            }
        }



        private bool GetHasValue( int flag )
        {
            return ΞHasValue[1 << flag];
        }

        private void SetHasValue( int flag, bool value = true )
        {
            ΞHasValue[1 << flag] = value;
        }

        public static ITable<Ragtime.BusinessAnalisys.BusinessProcess> Table() => Database.GetTable<Ragtime.BusinessAnalisys.BusinessProcess>();

        public static ITable<T> Table<T>() where T: Ragtime.BusinessAnalisys.BusinessProcess => Database.GetTable<T>();

        public static ITable<Ragtime.BusinessAnalisys.BusinessProcess> Table( bool withCalculatedFields ) => Database.GetTable<Ragtime.BusinessAnalisys.BusinessProcess>();

        public static IQueryable<Ragtime.BusinessAnalisys.BusinessProcess> ApplyParameters( IQueryable<Ragtime.BusinessAnalisys.BusinessProcess> data, Ragtime.BusinessAnalisys.BusinessProcess.Parameters parameters )
        {
            parameters.Complete();
            parameters.Validate();
            data = data.Where( parameters.GetFilter<Ragtime.BusinessAnalisys.BusinessProcess>() );
            if( !parameters.WithKilled ) data = data.Where( _ => !_.Killed );
            return data;
        }

        public static BusinessProcess.RuleSet GetRuleSet( object _entity )
        {
            var entity = _entity as Ragtime.BusinessAnalisys.BusinessProcess;
            var rs = new BusinessProcess.RuleSet();
            if( entity != null )
            {
                rs.Operation = Ragtime.BusinessAnalisys.Operation.GetRuleSet( entity.Operation );
                foreach( var trait in entity.ΞTraits.GetActive( entity ) ) rs.Traits[trait.TypeId] = trait.GetRuleSet();
            }


            var metadataItem = GetStateModel(entity);
            Ragtime.StateModel.ViewModel.StateFieldState _State = Ragtime.StateModel.ViewModel.GetState(entity, metadataItem, (int?)entity?._State, Guard, entity?.IsOldEdition ?? false);
            rs._State = _State;
            if( _State.State?.ReadOnly == true ) rs.ReadOnly();
            
            rs._State.Hidden = false;
            rs._State.ReadOnly = true;
            if( _State.State?.Draft == false ) rs.TurnRecommendedIntoRequired();

            
            entity?.DoGetRuleSet( rs );
            
            if( entity?.Killed == true ) rs.ReadOnly();
            else if( entity?.IsOldEdition == true ) rs.ReadOnly();
            else if( entity?.HasDraft == true ) rs.ReadOnly();

                    
            if( _State.State?.Draft == false ) rs.TurnRecommendedIntoRequired();
            
            return rs;
        }

        private void DoGetRuleSet( BusinessProcess.RuleSet ruleSet )
        {
            Boolean readOnly = State() != BusinessProcessState.Draft;
            ruleSet.Operation.ForEach( a => a.ReadOnly = readOnly );
        }
        public BusinessProcess()
        {
        }

        
        public void MakeNew( )
        {
            BeforeMakeNew.Delegate?.Invoke( this );
            {
                var sourceRef = Ref;
                Ref = Guid.Empty;
                FamilyRef = Guid.Empty;
                Killed = false;
                OnMakeNew.Delegate?.Invoke( this, sourceRef );
                DoMakeNew( sourceRef );
            }
        }

        private void DoMakeNew( System.Guid sourceRef )
        {
            if( OperationRef != Guid.Empty )
            {
                Operation.MakeNew();
                OperationRef = Operation.Ref;
                Operation.Write();
            }
        }

        /// <summary> Выполнить запрос к таблице бизнес-процесов </summary>
        /// <param name="withKilled"> Включить в результат запроса удаленные бизнес-процессы </param>
        /// <param name="withHidden"> Включить в результат запроса скрытые бизнес-процессы </param>
        public static IQueryable<Ragtime.BusinessAnalisys.BusinessProcess> Records
            ( Boolean withKilled, Boolean withHidden )
        {
            IQueryable<Ragtime.BusinessAnalisys.BusinessProcess> data = Table( true );
            if ( !withKilled ) data = data.Where( _ => !_.Killed );
           if ( !withHidden ) data = data.Where( _ => !_.Hidden );
            return data;
        }

        public static IQueryable<Ragtime.BusinessAnalisys.BusinessProcess> Records
            ()
         => Records( false, false );

        public static IQueryable<Ragtime.BusinessAnalisys.BusinessProcess> Records
            ( Boolean withKilled )
        => Records( withKilled, false );
        
        public void GeneratePresentation()
        {
            Presentation = null;
            if( Presentation == null || Presentation == "" )
               Presentation = Name ?? "";
        }
        
        public static String PresentationOf( System.Guid @ref, String defaultValue= "(неизвестно)" ) => Ragtime.Presentation.Service.Get( 
            new System.Guid("3a3a116d-f9eb-43df-b167-1450fddea4e0"), @ref ) ?? defaultValue;

        [Runtime.Init]
        static void ΞPresentationInitΞ()
        {
            var typeId = System.Guid.Parse( "3a3a116d-f9eb-43df-b167-1450fddea4e0" );
            OnMakeNew.Add( ( e, sourceRef ) => e.Presentation = null, "Presentation", new[] { "Numerator" } );
            OnComplete.Add( e => e.GeneratePresentation(), "Presentation", new[] { "Numerator" } );
            Ragtime.Presentation.Service.RegisterProvider( typeId, Ragtime.RefObject.Presentation.Provider );
            AfterStore.Add( e => Ragtime.RefObject.Record.Update( e ), "Presentation", new[] { "Numerator" } );
            AfterDelete.Add( ( @ref, getOld ) => Ragtime.RefObject.Record.Update( typeId, @ref ), "Presentation", new[] { "Numerator" } );
        }

        /// <summary> Получить бизнес-процесс по ссылке </summary>
        /// <remarks> Выбрасывает исключение при невозможности получить </remarks>
        /// <param name="withTableParts"> Прочитать также табличные части </param>
        public static Ragtime.BusinessAnalisys.BusinessProcess Get( System.Guid @ref, Boolean withTableParts = false )
        {
            var result = TryGet( @ref, withTableParts );
            OperationError.ThrowIf( result == null, "C549B6378222.BusinessProcess", "BusinessProcess не найден." + "Ref=" + @ref );
            return result;
        }

        /// <summary> Получить бизнес-процесс по ссылке </summary>
        /// <remarks> Возвращает null при невозможности получить </remarks>
        /// <param name="withTableParts"> Прочитать также табличные части </param>
        public static Ragtime.BusinessAnalisys.BusinessProcess TryGet( System.Guid @ref, Boolean withTableParts = false )
        {
            var result = Ragtime.BusinessAnalisys.BusinessProcess.Records( true, true ).Where( _ => _.Ref == @ref ).FirstOrDefault();
            if( result != null && withTableParts ) result.LoadTableParts();
            return result;
        }



        public void Write  ()
        {
            using( var tx = Database.Current.EnterTransaction( IsolationLevel.Unspecified ) )
            {
                Complete( );
                Calculate( );
                Validate( );
                this.Store( );
                tx.Commit();
            }           
        }

        public static void Write( IEnumerable<Ragtime.BusinessAnalisys.BusinessProcess> records )
        {
            using( var tx = Database.Current.EnterTransaction( IsolationLevel.Unspecified ) )
            {
                foreach( var record in records )
                {
                    record.Complete( );
                    record.Calculate( );
                    record.Validate( );
                }
                Store( records );
                tx.Commit();
            }           
        }

        
        public void Complete()
        {
            Ver = System.Guid.NewGuid();
            OnComplete.Delegate?.Invoke( this );
            DoComplete();
            ApplyRules();
            if( FamilyRef == Guid.Empty ) FamilyRef = Ref;
        }
        
        private void DoComplete()
        {
            if( Operation != null )
            {
                Presentation = Operation.ConstructPresentation();
                if( Operation.Ref == Guid.Empty ) Operation.Ref = DbId.New();
                OperationRef = Operation.Ref;
                Operation.Type = ElementType.BusinessProcess;
            }
        }
        
        public IEnumerable<string> Calculate(IEnumerable<string> sources = null)
        {
            var result = new HashSet<string>();
            Action<IEnumerable<string>> _result = value => { foreach (var item in value) { result.Add(item); } };
            OnCalculate.Delegate?.Invoke( this, sources, _result );
            return result;
        }

        public void Validate()
        {
            BusinessProcess old = null;
            Func<BusinessProcess> _old = () =>
            {
                if( old == null && Ref != Guid.Empty )
                {
                    using( Database.UseMarsClone() )
                    {
                        old = Ragtime.BusinessAnalisys.BusinessProcess.TryGet( Ref );
                    }
                }
                return old;
            };
            EntityDiff diff = null;
            Func<EntityDiff> _diff = () =>
            {
                if( diff == null ) diff = new Diff().Get( _old(), this );
                return diff;
            };
            var rules = GetRuleSet( this );


            var location = "Документ" + ( Presentation == null ? "" : ".\n(" + Presentation + ")");
            if( rules.Ref.Required == true ) ApplicationError.ThrowIf( NullOrEmpty.IsNullOrEmpty( Ref ), () => "Поле 'Ссылка': значение не указано. Расположение: " + location );
            if( rules.FamilyRef.Required == true ) ApplicationError.ThrowIf( NullOrEmpty.IsNullOrEmpty( FamilyRef ), () => "Поле 'FamilyRef': значение не указано. Расположение: " + location );
            if( rules.Presentation.Required == true ) ApplicationError.ThrowIf( (Presentation?.Trim() ?? "") == "", () => "Поле 'Заголовок': значение не указано. Расположение: " + location );
            if( rules.Hidden.Required == true ) ApplicationError.ThrowIf( NullOrEmpty.IsNullOrEmpty( Hidden ), () => "Поле 'Признак скрытой записи': значение не указано. Расположение: " + location );
            if( rules.Ver.Required == true ) ApplicationError.ThrowIf( NullOrEmpty.IsNullOrEmpty( Ver ), () => "Поле 'Ver': значение не указано. Расположение: " + location );
            if( rules.Killed.Required == true ) ApplicationError.ThrowIf( NullOrEmpty.IsNullOrEmpty( Killed ), () => "Поле 'Удалено': значение не указано. Расположение: " + location );




            if( rules.Parent.Required == true ) ApplicationError.ThrowIf( NullOrEmpty.IsNullOrEmpty( ParentRef ), () => "Поле 'Родитель': значение не указано. Расположение: " + location );
            if( rules.IsFolder.Required == true ) ApplicationError.ThrowIf( NullOrEmpty.IsNullOrEmpty( IsFolder ), () => "Поле 'IsFolder': значение не указано. Расположение: " + location );
            if( rules.CanHaveChildren.Required == true ) ApplicationError.ThrowIf( NullOrEmpty.IsNullOrEmpty( CanHaveChildren ), () => "Поле 'CanHaveChildren': значение не указано. Расположение: " + location );
            if( rules.LabelThumbprint.Required == true ) ApplicationError.ThrowIf( NullOrEmpty.IsNullOrEmpty( LabelThumbprint ), () => "Поле 'Отпечаток ярлыка безопасности': значение не указано. Расположение: " + location );
            if( rules.Edition.Required == true ) ApplicationError.ThrowIf( NullOrEmpty.IsNullOrEmpty( Edition ), () => "Поле 'Редакция': значение не указано. Расположение: " + location );
            if( rules.CreateEditionDate.Required == true ) ApplicationError.ThrowIf( NullOrEmpty.IsNullOrEmpty( CreateEditionDate ), () => "Поле 'Дата создания редакции': значение не указано. Расположение: " + location );
            if( rules.CreateEditionUser.Required == true ) ApplicationError.ThrowIf( NullOrEmpty.IsNullOrEmpty( CreateEditionUserRef ), () => "Поле 'Кто создал редакцию': значение не указано. Расположение: " + location );
            if( rules.DraftRef.Required == true ) ApplicationError.ThrowIf( NullOrEmpty.IsNullOrEmpty( DraftRef ), () => "Поле 'Ссылка на черновик': значение не указано. Расположение: " + location );
            if( rules.HasDraft.Required == true ) ApplicationError.ThrowIf( NullOrEmpty.IsNullOrEmpty( HasDraft ), () => "Поле 'Есть черновик': значение не указано. Расположение: " + location );
            if( rules.CreateUser.Required == true ) ApplicationError.ThrowIf( NullOrEmpty.IsNullOrEmpty( CreateUserRef ), () => "Поле 'Кто создал': значение не указано. Расположение: " + location );
            if( rules.CreateDate.Required == true ) ApplicationError.ThrowIf( NullOrEmpty.IsNullOrEmpty( CreateDate ), () => "Поле 'Дата создания': значение не указано. Расположение: " + location );
            if( rules.ModifyUser.Required == true ) ApplicationError.ThrowIf( NullOrEmpty.IsNullOrEmpty( ModifyUserRef ), () => "Поле 'Кто изменил': значение не указано. Расположение: " + location );
            if( rules.ModifyDate.Required == true ) ApplicationError.ThrowIf( NullOrEmpty.IsNullOrEmpty( ModifyDate ), () => "Поле 'Дата изменения': значение не указано. Расположение: " + location );
            if( rules.LookupText.Required == true ) ApplicationError.ThrowIf( (LookupText?.Trim() ?? "") == "", () => "Поле 'LookupText': значение не указано. Расположение: " + location );
            if( rules.Name.Required == true ) ApplicationError.ThrowIf( (Name?.Trim() ?? "") == "", () => "Поле 'Название': значение не указано. Расположение: " + location );
            if( rules.OperationRef.Required == true ) ApplicationError.ThrowIf( NullOrEmpty.IsNullOrEmpty( OperationRef ), () => "Поле 'OperationRef': значение не указано. Расположение: " + location );

            OnValidate.Delegate?.Invoke( this, _old, _diff );
            DoValidate(_old, _diff);
        }

        private void DoValidate(Func<BusinessProcess> getOld, Func<EntityDiff> getDiff)
        {
            if (IsFolder) ApplicationError.ThrowIf( NullOrEmpty.IsNullOrWhiteSpace(Name), "Требуется указать имя папки" ); 
            else OperationError.ThrowIf( !IsGoodOperation, "2E862A490ABD", "Bad operation" );
        }
        
        public void ApplyRules(  )
        {
            if( Ref == Guid.Empty ) Ref = DbId.New();
            
            if( Presentation != null && Presentation.Length > 255 ) Presentation = Presentation.Substring( 0,255 );
            if( LookupText != null && LookupText.Length > 1000 ) LookupText = LookupText.Substring( 0,1000 );
            LabelThumbprint = Guard.CreateLabel( this );
            OnApplyRules.Delegate?.Invoke( this );
        }
        
        
        /// <summary>  Сохранить запись в базе данных (insert or update) </summary>
        public void Store( )
        {
            using( var tx = Database.Current.EnterTransaction( IsolationLevel.Unspecified ) )
            {
                ΞPreStore();
                BeforeStore.Delegate?.Invoke( this );
                
                Database.InsertOrReplace( this );
                this.WriteLog( );
                
                AfterStore.Delegate?.Invoke( this );
                DoAfterStore();
                tx.Commit();
            }
            Ragtime.RefObject.Signal.Notify( Metadata.Id, FamilyRef, Ver );
        }
        
        private void DoAfterStore()
        {
            if( OperationRef != Guid.Empty && IsGoodOperation ) Operation.Write();
        }
        /// <summary>  Сохранить запись в базе данных (insert or replace) </summary>
        public static void Store( IEnumerable<Ragtime.BusinessAnalisys.BusinessProcess> records )
        {
            using( var tx = Database.Current.EnterTransaction( IsolationLevel.Unspecified ) )
            {
                foreach( var entity in records )
                {
                    entity.ΞPreStore();
                    BeforeStore.Delegate?.Invoke( entity );
                }
                Database.Merge( records );
                
                WriteLog( records );
                foreach( var entity in records )
                {
                    AfterStore.Delegate?.Invoke( entity );
                    entity.DoAfterStore();
                }
                tx.Commit();
            }
            foreach( var entity in records ) Ragtime.RefObject.Signal.Notify( Metadata.Id, entity.FamilyRef, entity.Ver );
        }
        
        private void ΞPreStore()
        {
            var location = "Документ" + ( Presentation == null ? "" : ".\n(" + Presentation + ")");

            if( Presentation != null && Presentation.Length > 255 ) Presentation = Presentation.Substring( 0,255 );
            if( LookupText != null && LookupText.Length > 1000 ) LookupText = LookupText.Substring( 0,1000 );
            ApplicationError.ThrowIf( Name != null && Name.Length > 255, () => "Поле 'Название' слишком длинное. Расположение: " + location );
        }

        /// <summary> Удалить запись по ссылке </summary>
        public static void Delete( Guid @ref )
        {
            BusinessProcess old;
            using( Database.UseMarsClone() )
            {
                old = Ragtime.BusinessAnalisys.BusinessProcess.TryGet( @ref ); 
            }
            Delete( @ref, () => old );
        }

        private static void Delete( Guid @ref, Func<BusinessProcess> getOld )
        {
            using( var tx = Database.Current.EnterTransaction( IsolationLevel.Unspecified ) )
            {
                BeforeDelete.Delegate?.Invoke( @ref, getOld );
                _Delete( @ref );



                AfterDelete.Delegate?.Invoke( @ref, getOld );
                tx.Commit();
            }
        }

        private static void _Delete( System.Guid @ref )
        {
            Table().Where( _ => _.Ref == @ref ).Delete();
        }
        
        
        void IRefObject._Delete() => _Delete( this.Ref );
        
        /// <summary> Удалить запись </summary>
        public void Delete() => Delete( this.Ref, () => this );

        /// <summary> Пометить на удаление </summary>
        public void Kill()
        {
            using( var tx = Database.Current.EnterTransaction( IsolationLevel.Unspecified ) )
            {
                BeforeKill.Delegate?.Invoke( this );
                Killed = true;
                this.Store( );
                AfterKill.Delegate?.Invoke( this );
                tx.Commit();
            }            
        }
        
        /// <summary> Снять отметку на удаление </summary>
        public void Revive()
        {
            OperationError.ThrowIf( !Killed, "407823092DCC", "Запись не помечена как удаленная" );
            using( var tx = Database.Current.EnterTransaction( IsolationLevel.Unspecified ) )
            {
                BeforeRevive.Delegate?.Invoke( this );
                Killed = false;
                this.Write( );
                AfterRevive.Delegate?.Invoke( this );
                tx.Commit();
            }            
        }
        
        public void  Present()
        {
        }
        
        public void WriteLog( ) => Ragtime.RefObject.Log.CodeHelper.WriteLog( this );

        public static void WriteLog( IEnumerable<Ragtime.BusinessAnalisys.BusinessProcess> records ) => Ragtime.RefObject.Log.CodeHelper.WriteLog( records, Metadata );

        public void AddLog( Ragtime.Log logRecord ) => Ragtime.RefObject.Log.CodeHelper.AddLog( this, logRecord );

        public Ragtime.Log AddLog( Action<Ragtime.Log> init ) => Ragtime.RefObject.Log.CodeHelper.AddLog( this, init );

        public Ragtime.Log[] GetLog( string op = null ) => Ragtime.RefObject.Log.CodeHelper.GetLog( this, op );

        System.Guid Ragtime.RefObject.IReferencable.TypeId => GetMetadata().Id;
        
        public IEnumerable<object> GetTablePart( string name )
        {
            switch( name )
            {
                default: throw new OperationError("18E98E730B62", "Табличная часть не найдена: " + name );
            }
        }
        
        public void RemoveEmptyLinesFromTableParts()
        {
        }

        public void LoadTableParts( )
        {
        }

        public void LinkTableParts( bool finalize )
        {
        }


        static readonly Microsoft.Extensions.Caching.Memory.MemoryCache _Cache = new Microsoft.Extensions.Caching.Memory.MemoryCache( new Microsoft.Extensions.Caching.Memory.MemoryCacheOptions() );

        public static Ragtime.Event<EntityEventHandler<BusinessProcess>> BeforeMakeNew = new Ragtime.Event<EntityEventHandler<BusinessProcess>>();
        public static Ragtime.Event<Ragtime.RefObject.NewEventHandler<System.Guid, BusinessProcess>> OnMakeNew = new Ragtime.Event<Ragtime.RefObject.NewEventHandler<System.Guid, BusinessProcess>>();
        public static Ragtime.Event<EntityEventHandler<BusinessProcess>> OnComplete = new Ragtime.Event<EntityEventHandler<BusinessProcess>>();
        public static Ragtime.Event<Ragtime.Calculation.CalculationEventHandler<BusinessProcess>> OnCalculate = new Ragtime.Event<Ragtime.Calculation.CalculationEventHandler<BusinessProcess>>();
        public static Ragtime.Event<Ragtime.RefObject.ValidateEventHandler<BusinessProcess>> OnValidate = new Ragtime.Event<Ragtime.RefObject.ValidateEventHandler<BusinessProcess>>();
        public static Ragtime.Event<EntityEventHandler<BusinessProcess>> OnApplyRules = new Ragtime.Event<EntityEventHandler<BusinessProcess>>();
        public static Ragtime.Event<EntityEventHandler<BusinessProcess>> BeforeStore = new Ragtime.Event<EntityEventHandler<BusinessProcess>>();
        public static Ragtime.Event<EntityEventHandler<BusinessProcess>> AfterStore = new Ragtime.Event<EntityEventHandler<BusinessProcess>>();
        public static Ragtime.Event<Ragtime.RefObject.DeleteEventHandler<System.Guid, BusinessProcess>> BeforeDelete = new Ragtime.Event<Ragtime.RefObject.DeleteEventHandler<System.Guid, BusinessProcess>>();
        public static Ragtime.Event<Ragtime.RefObject.DeleteEventHandler<System.Guid, BusinessProcess>> AfterDelete = new Ragtime.Event<Ragtime.RefObject.DeleteEventHandler<System.Guid, BusinessProcess>>();
        public static Ragtime.Event<EntityEventHandler<BusinessProcess>> BeforeKill = new Ragtime.Event<EntityEventHandler<BusinessProcess>>();
        public static Ragtime.Event<EntityEventHandler<BusinessProcess>> AfterKill = new Ragtime.Event<EntityEventHandler<BusinessProcess>>();
        public static Ragtime.Event<EntityEventHandler<BusinessProcess>> BeforeRevive = new Ragtime.Event<EntityEventHandler<BusinessProcess>>();
        public static Ragtime.Event<EntityEventHandler<BusinessProcess>> AfterRevive = new Ragtime.Event<EntityEventHandler<BusinessProcess>>();
        public static Ragtime.Event<Ragtime.RefObject.TransitionEventHandler<BusinessProcess>> OnTransition = new Ragtime.Event<Ragtime.RefObject.TransitionEventHandler<BusinessProcess>>();
        public static Ragtime.Event<Ragtime.RefObject.StoreSlaveEventHandler<System.Guid>> AfterStoreSlave = new Ragtime.Event<Ragtime.RefObject.StoreSlaveEventHandler<System.Guid>>();

        [System.Runtime.Serialization.OnDeserialized]
        private void ΞOnDeserializedΞ( StreamingContext context )
        {
            OnDeserialized?.Invoke( this );
        }

        public static EntityEventHandler<BusinessProcess> OnDeserialized;
        
        [Runtime.Init]
        static void ΞApiInitΞ()
        {
            Ragtime.Ref<BusinessProcess>.Initialize();
            Array<Ref<BusinessProcess>>.Initialize();
            OnTransition += Ragtime.RefObject.Attachment.ProcessTransition<BusinessProcess>;
            OnDeserialized = Delegate.Combine( OnDeserialized, new EntityEventHandler<BusinessProcess>( e => e.LinkTableParts( true ) ) ) as EntityEventHandler<BusinessProcess>;
        }
        
        public static BusinessProcessGuard Guard { get => new BusinessProcessGuard(); }
        
        IGuard IRefObject.Guard => Guard;
        public static IQueryable<Ragtime.BusinessAnalisys.BusinessProcess> PermittedRecords( bool withKilled ) => Guard.Permitted( Records( withKilled ), _ => _.LabelThumbprint );

        public static IQueryable<Ragtime.BusinessAnalisys.BusinessProcess> PermittedRecords() => PermittedRecords( false );
        public void NewEdition()
        {
                using( var tx = Database.Current.EnterTransaction( IsolationLevel.Unspecified ) )
                {
                    var getOld = Ragtime.RefObject.Edition.CodeHelper.Create( this );
                    DoMakeNewEdition(getOld);
                    this.Write();
                    tx.Commit();
                }
        }

        
        private void DoMakeNewEdition(Func<BusinessProcess> getOld)
        {
            if( OperationRef != Guid.Empty )
            {
                Operation.MakeNew();
                OperationRef = Operation.Ref;
                Operation.Write();
            }
        }
        
        public Ragtime.BusinessAnalisys.BusinessProcess DeleteEdition()
        {
            using( var tx = Database.Current.EnterTransaction( IsolationLevel.Unspecified ) )
            {
                var snapshot = Ragtime.RefObject.Edition.CodeHelper.GetPrevEdition( this );
                DoBeforeDeleteEdition(snapshot);
                var result = Ragtime.RefObject.Edition.CodeHelper.Delete( this, snapshot );
                result.Write();
                tx.Commit();
                return result;
            }
        }
        
        Ragtime.RefObject.IRefObject IHasEditions.DeleteEdition() => DeleteEdition();

        public static Ragtime.BusinessAnalisys.BusinessProcess TryGetEdition( System.Guid @ref, Int32 n ) => Ragtime.RefObject.Data.GetEdition( System.Guid.Parse( "3a3a116d-f9eb-43df-b167-1450fddea4e0" ), @ref, n ) as Ragtime.BusinessAnalisys.BusinessProcess;

        public static Ragtime.BusinessAnalisys.BusinessProcess GetEdition( System.Guid @ref, Int32 n ) => Ragtime.RefObject.Data.GetEdition( System.Guid.Parse( "3a3a116d-f9eb-43df-b167-1450fddea4e0" ), @ref, n ) as Ragtime.BusinessAnalisys.BusinessProcess;

        public static Ragtime.BusinessAnalisys.BusinessProcess GetEditionAt( System.Guid @ref, System.DateTimeOffset date ) => 
            Ragtime.RefObject.Edition.CodeHelper.TryGetAt<Ragtime.BusinessAnalisys.BusinessProcess>( @ref, date );

        public Ragtime.BusinessAnalisys.BusinessProcess TryGetPrevEdition() => TryGetEdition(this.Ref, Edition - 1 );

        [Runtime.Init]
        public static void ΞEditionInitΞ()
        {
            OnMakeNew += (e, sourceRef) =>    
            {
                
                e.DraftRef = Guid.Empty;
                e.HasDraft = false;
                
                e.Edition = 0;
                e.CreateEditionUserRef = Guid.Empty;
                e.CreateEditionDate = default;
            };

            OnComplete += e =>
            {
                if( e.Edition == 0 )
                {
                    e.Edition = 1;
                    e.CreateEditionUserRef = Ragtime.Security.User.Current.Ref;
                    e.CreateEditionDate = DateUtils.ClientNow;
                }

                e.HasDraft = NullOrEmpty.IsNotNullOrEmpty( e.DraftRef );
            };

            OnValidate += ( e, getOld, getDiff ) =>
            {
                OperationError.ThrowIf(e.IsOldEdition, "A582CF1EECB2.BusinessProcess", "IsOldEdition==true" );
                if( NullOrEmpty.IsNotNullOrEmpty( e.DraftRef ) )
                {
                    var old = getOld();
                    if( NullOrEmpty.IsNotNullOrEmpty( old.DraftRef ) )
                    {
                        var modified = getDiff().GetQuery().IgnoreUnstable().Modified();
                        ApplicationError.ThrowIf( modified, "У документа имеется черновик следущей редакции, поэтому его изменения запрещены. Документ: " + old.Presentation );
                    }
                }
            };
        }
        


        [Runtime.Init]
        public static void ΞHistoryInitΞ()
        {
            BeforeKill += e => e.AddLog( Ragtime.RefObject.Log.Killed() );

            BeforeRevive += e => e.AddLog( Ragtime.RefObject.Log.Revived() );

            OnMakeNew += (e, sourceRef) =>
            {
                e.CreateUserRef = Guid.Empty;
                e.CreateDate = default;
                e.ModifyUserRef = Guid.Empty;
                e.ModifyDate = default;
            };

            OnComplete += e =>
            {
                if( NullOrEmpty.IsNullOrEmpty( e.Ref ) )
                {
                    e.CreateUserRef = Ragtime.Security.User.Current.Ref;
                    e.CreateDate = DateUtils.ClientNow;
                }
                e.ModifyUserRef = Ragtime.Security.User.Current.Ref;
                e.ModifyDate = DateUtils.ClientNow;
            };
        }
        /// <summary>
        /// Выполнить переход по состоянию у записи
        /// </summary>
        /// <param name="name">Идентификатор перехода</param>
        /// <param name="comment">Комментарий</param>
        /// <param name="checkPermission"> Если true рпоизводится проверка прав доступа </param>
        /// <param name="checkTransition"> Если задана будет вызвана для проверки корректности перехода </param> 
        public void ExecuteTransition( string name, string comment = null, bool checkPermission = false, Func<Ragtime.Metadata.Transition, bool> checkTransition = null )
        {
            var metadataItem = GetStateModel(this);
            var state = metadataItem.GetState( (int)_State );
            var transition = metadataItem.GetTransition( name, true );
            var transitionInstance = new TransitionInstance(transition);
            var transitionState = transition.ToState;
            var result = new TransitionResult( transition );
            metadataItem.IsValidTransition( state, transition, throwException : true );
            
            if( checkPermission ) Guard.CheckPermission( this, Ragtime.Security.Action.For(transition) );
            if( checkTransition != null && !checkTransition(transition) ) return;
            using( var tx = Database.Current.EnterTransaction( IsolationLevel.Unspecified ) )
            {
                if( state.Draft && !transitionState.Draft ) 
                {
                    Ragtime.RefObject.Edition.CodeHelper.LeaveDraft( this );
                }
                var builtInTransition = metadataItem.GetBuiltInTransition( transition );
                if( builtInTransition != null )
                {
                    var motions = new Motions(this, transitionInstance);
                    switch( builtInTransition.Name )
                    {
                        case "MakeDraftReady":
                            break;
                        case "MakeDraftProject":
                            break;
                        case "MakeProjectReady":
                            break;
                        case "MakeProjectInvalid":
                            break;
                        case "MakeProjectDraft":
                            break;
                        case "MakeActual":
                            break;
                        case "MakeReadyDraft":
                            break;
                        case "MakeInvalidValid":
                            break;
                        case "BackToProject":
                            break;
                        default: break;
                    }
                    motions.Write();
               }
                
                if( transition.IsUser ) { }
                _State = (BusinessProcessState)transitionState.Value;
            
                AddLog( Ragtime.StateModel.Log.SuccessTransition( transitionInstance.TransitionRef, transition, builtInTransition, Ragtime.Security.User.Current.Ref, comment ) );
                this.Write();
                if( builtInTransition != null )
                {
                    switch( builtInTransition.Name )
                    {
                        case "MakeDraftReady":
                            break;
                        case "MakeDraftProject":
                            break;
                        case "MakeProjectReady":
                            break;
                        case "MakeProjectInvalid":
                            break;
                        case "MakeProjectDraft":
                            break;
                        case "MakeActual":
                            break;
                        case "MakeReadyDraft":
                            break;
                        case "MakeInvalidValid":
                            break;
                        case "BackToProject":
                            break;
                        default: break;
                    }
                }
                if( !state.Draft && transitionState.Draft ) // Если мы выходим из непроекта в проект
                {
                    Ragtime.RefObject.Edition.CodeHelper.EnterDraft( this, false );
                }
                if( !result.Success ) throw new TransitionFailedException( result.ErrorMessage, transition ); 
                OnTransition.Delegate?.Invoke( this, transition );
                tx.Commit();
            }
        }
        
        public void ProcessFailedTransition(TransitionFailedException error)
        {
            var raise = true;
            if (raise) throw error;
            
        }
        
        int IHasStateModel._State { get => (Int32)_State; set => _State = (BusinessProcessState)value; }
        
        Ragtime.Metadata.StateModel IHasStateModel.GetStateModel() => GetStateModel(this);
    
        public BusinessProcessState State() => _State & (BusinessProcessState)255;
        
        
        public bool IsDraft { get => GetStateModel().GetState( (Int32)_State, false )?.Draft ?? false; }
        
        public string StateCaption { get => GetStateModel().States.Get( (Int32)_State ).Ui.Caption; }
        
        public static Ragtime.Metadata.StateModel GetStateModel() => GetStateModel(null);
        public static Ragtime.Metadata.StateModel GetStateModel(Ragtime.BusinessAnalisys.BusinessProcess entity)
        {
            var result = Ragtime.StateModel.Metadata.Extend(Metadata.Id, Metadata.StateModel);
            return result;
        }

        public bool CheckState(BusinessProcessState state, bool strict = true, bool throwException = true) => 
            Ragtime.RefObject.Data.CheckState(this, (int)state, strict: strict, throwException: throwException);
        
        public void ExecuteMakeDraftReadyTransition() => ExecuteTransition("MakeDraftReady");
        public void ExecuteMakeDraftProjectTransition() => ExecuteTransition("MakeDraftProject");
        public void ExecuteMakeProjectReadyTransition() => ExecuteTransition("MakeProjectReady");
        public void ExecuteMakeProjectInvalidTransition() => ExecuteTransition("MakeProjectInvalid");
        public void ExecuteMakeProjectDraftTransition() => ExecuteTransition("MakeProjectDraft");
        public void ExecuteMakeActualTransition() => ExecuteTransition("MakeActual");
        public void ExecuteMakeReadyDraftTransition() => ExecuteTransition("MakeReadyDraft");
        public void ExecuteMakeInvalidValidTransition() => ExecuteTransition("MakeInvalidValid");
        public void ExecuteBackToProjectTransition() => ExecuteTransition("BackToProject");
        
        [Runtime.Init]
        public static void ΞStateModelInitΞ()
        {
            Array<BusinessProcessState>.Initialize();
            LinqToDB.Linq.Expressions.MapMember<BusinessProcess>( _ => _.State(), (Expression<Func<BusinessProcess, Int32>>)((r) => ((int)r._State)&255) );
            BeforeKill += e => 
            {
                ApplicationError.ThrowIf(!Metadata.StateModel.GetState((int)e._State).Draft, "Пометку на удаление можно поставить только в состоянии 'Черновик'");
            };
            
            BeforeRevive += e => 
            {
                e._State = BusinessProcessState.Draft;
            };
            
            OnMakeNew += (e, sourceRef) =>
            {
                e._State = BusinessProcessState.Draft;
            };
            
            Ragtime.Presentation.Service.RegisterProvider( System.Guid.Parse("bc761978-9956-25fb-1122-e4b593083d48"), Ragtime.Enum.Presentation.Provider );
            Ragtime.Presentation.Service.RegisterProvider( System.Guid.Parse("abe944b0-2277-023e-c56f-de28cb762fcb"), Ragtime.Enum.Presentation.Provider );
        }

        [Runtime.InitContent]
        public static void ΞStateModelInitContentΞ()
        {
            using( Database.Use(dbName: "Main") )
            {
                Ragtime.Enum.Record.Update(GetStateModel().StateEnum);
                Ragtime.Enum.Record.Update(GetStateModel().TransitionEnum);
            }
        }

    #region FilterModels
        [DataService.ServiceAttribute("Ragtime.BusinessAnalisys.BusinessProcess")]
        internal class ΞDataServiceΞ
        {
            [DataService.MethodAttribute()  ]
            public static void Query3a3a116df9eb43dfb1671450fddea4e0( DataService.Call call )
            {
                var records = BusinessProcess.PermittedRecords().Where( call.TryGetParam<DynamicFilter<BusinessProcess>>("filter") ).ToArray();
                call.SetResult( records, new Serialization.SerializerSettings(depth: Serialization.SerializationDepth.Object) ) ;
            }

        }        
        #endregion

        public class Diff
        {
            private EntityDiff.Builder _Result = new EntityDiff.Builder();

            public EntityDiff Get( BusinessProcess a, BusinessProcess b )
            {
                CompareBusinessProcess( a, b );
                return _Result.Build();
            }

            private bool CompareBusinessProcess( BusinessProcess a, BusinessProcess b )
            {
                var changed = false;
                changed |= _Result.Set( BusinessProcess.Metadata.Fields.GetGetter( "Ref" ), a.Ref != b.Ref );
                changed |= _Result.Set( BusinessProcess.Metadata.Fields.GetGetter( "FamilyRef" ), a.FamilyRef != b.FamilyRef );
                changed |= _Result.Set( BusinessProcess.Metadata.Fields.GetGetter( "Presentation" ), a.Presentation != b.Presentation );
                changed |= _Result.Set( BusinessProcess.Metadata.Fields.GetGetter( "Hidden" ), a.Hidden != b.Hidden );
                changed |= _Result.Set( BusinessProcess.Metadata.Fields.GetGetter( "Ver" ), a.Ver != b.Ver );
                changed |= _Result.Set( BusinessProcess.Metadata.Fields.GetGetter( "Killed" ), a.Killed != b.Killed );
                changed |= _Result.Set( BusinessProcess.Metadata.Fields.GetGetter( "ParentRef" ), a.ParentRef != b.ParentRef );
                changed |= _Result.Set( BusinessProcess.Metadata.Fields.GetGetter( "IsFolder" ), a.IsFolder != b.IsFolder );
                changed |= _Result.Set( BusinessProcess.Metadata.Fields.GetGetter( "CanHaveChildren" ), a.CanHaveChildren != b.CanHaveChildren );
                changed |= _Result.Set( BusinessProcess.Metadata.Fields.GetGetter( "LabelThumbprint" ), a.LabelThumbprint != b.LabelThumbprint );
                changed |= _Result.Set( BusinessProcess.Metadata.Fields.GetGetter( "Edition" ), a.Edition != b.Edition );
                changed |= _Result.Set( BusinessProcess.Metadata.Fields.GetGetter( "CreateEditionDate" ), a.CreateEditionDate != b.CreateEditionDate );
                changed |= _Result.Set( BusinessProcess.Metadata.Fields.GetGetter( "CreateEditionUserRef" ), a.CreateEditionUserRef != b.CreateEditionUserRef );
                changed |= _Result.Set( BusinessProcess.Metadata.Fields.GetGetter( "DraftRef" ), a.DraftRef != b.DraftRef );
                changed |= _Result.Set( BusinessProcess.Metadata.Fields.GetGetter( "HasDraft" ), a.HasDraft != b.HasDraft );
                changed |= _Result.Set( BusinessProcess.Metadata.Fields.GetGetter( "_State" ), a._State != b._State );
                changed |= _Result.Set( BusinessProcess.Metadata.Fields.GetGetter( "CreateUserRef" ), a.CreateUserRef != b.CreateUserRef );
                changed |= _Result.Set( BusinessProcess.Metadata.Fields.GetGetter( "CreateDate" ), a.CreateDate != b.CreateDate );
                changed |= _Result.Set( BusinessProcess.Metadata.Fields.GetGetter( "ModifyUserRef" ), a.ModifyUserRef != b.ModifyUserRef );
                changed |= _Result.Set( BusinessProcess.Metadata.Fields.GetGetter( "ModifyDate" ), a.ModifyDate != b.ModifyDate );
                changed |= _Result.Set( BusinessProcess.Metadata.Fields.GetGetter( "LookupText" ), a.LookupText != b.LookupText );
                changed |= _Result.Set( BusinessProcess.Metadata.Fields.GetGetter( "Name" ), a.Name != b.Name );
                changed |= _Result.Set( BusinessProcess.Metadata.Fields.GetGetter( "OperationRef" ), a.OperationRef != b.OperationRef );
                return changed;
            }
        }
    }
}
