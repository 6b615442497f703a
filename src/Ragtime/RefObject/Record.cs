using System;
using System.Collections.Generic;
using System.Linq;
using LinqToDB;
using LinqToDB.Mapping;
using Ragtime;
using Ragtime.Data;
using Ragtime.InfoReg;
using Ragtime.ViewModel;
using Ragtime.Security;
using Ragtime.DataService;
using Ragtime.Runtime;
using Ragtime.Serialization;
using Ragtime.Metadata;
using ProviderType = Ragtime.Data.ProviderType;
using RefObjectMetadata = Ragtime.Metadata.RefObject;

namespace Ragtime.RefObject
{

  #region CLASS Record

  [System.CodeDom.Compiler.GeneratedCode( "Ragtime", "0" )]
  [Ragtime.Metadata.Metadata( "H4sIAAAAAAAACoVRy07CQBT9lcmsbXkIBJMC4WkajRogbsnQ3tYxbYe0U0PdaeJG/sCvQI0bMfgL0y/xF7xQS4gLzWzu3HPu49zztfo0WnPfIzcQRlwEDVrSi5RAYAmbB26DxtLR6rTVNMzAEUNwiWk3aK1TG/Ta5bJW6vfaWqWPUad2WNW6xU69XK90j6rdNiVnzIdoxixo0CFzJfdBH4JzPr0GS2YoAmCJ0KZkZF2Bzy53S9Cm0RNWUz2pZXqvlmql1uqVpHf4FvhZqjf1kS7SB4L55/QRv+/IW6sXo7CpM0ZShMyFfEo2frIbP8nnFpAKVhxymZAej9jUA9Qnwxi22ICDZ+9WdSgZJzMMj2Oe1e7jG8jE9B+UAfO5l/zX6CKECALJJJ4iJ0YyRDvwTpkufcRvMVsqFtGsYexBpJvOWIhTsfFsHMaBxWQm4QQSsu0ebSUc5GsiZAY2zH9tn1P3aIUf65vftPc6gC0CAAA=", true )]
  [LinqToDB.Mapping.Table( "Ragtime_RefObject_Record", IsColumnAttributeRequired = true )]
  [MetadataLocation( "Ragtime", "Ragtime.RefObject.Record", "Ragtime.RefObject.Record", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime\Src\RefObject\Referencable\Record.metadata" )]
  [MetadataItem( typeof( Record ), "6b6fda22-1eda-4e22-b635-c0b8284c95ca", "" )]
  public class Record : IReferencable, Ragtime.InfoReg.IItem, Ragtime.Security.IAny
  {
    public const string VIEW_NAME = "Ragtime_RefObject_Referencable";

    #region Satisfying interface Ragtime.InfoReg.IItem

    public static void Update( IReferencable value )
    {
      new Record
      {
        Ref = value.Ref,
        FamilyRef = value.FamilyRef,
        TypeId = value.TypeId,
        Presentation = Ragtime.RefObject.Presentation.Get( value )
      } .Write();
      Ragtime.Presentation.Service.Forget( value.TypeId, value.Ref );
    }

    public static void Update( Guid typeId, IEnumerable<Guid> remove, IEnumerable<IReferencable> add )
    {
      if( remove != null )
      {
        var rr = remove.ToArray();
        Delete( new Filter { TypeId = typeId, RefSet = rr } );
        Ragtime.Presentation.Service.Forget( typeId, rr );
      }
      if( add != null )
        Write( add.Select( a => new Record { Ref = a.Ref, FamilyRef = a.FamilyRef, TypeId = a.TypeId, Presentation = a.Presentation } ).ToList() );
    }

    static string ForgetLaterCacheKey( Guid key )
      => string.Format( "{0}.ForgetLater({1})", typeof( Record ).FullName, key );

    public static void Update( Guid typeId, Guid key, System.Collections.Generic.IEnumerable<IReferencable> add )
    {
      var keyStr = ForgetLaterCacheKey( key );
      var remove = MemoryCache.Get( keyStr ) as Guid[];
      MemoryCache.Remove( keyStr );
      Record.Update( typeId, remove, add );
    }

    public static void Update( Guid typeId, Guid remove )
      => Update( typeId, new[] { remove }, null );

    public static void Forget( Guid typeId, Guid @ref )
    {
      Delete( @ref: @ref, typeId: typeId );
      Ragtime.Presentation.Service.Forget( typeId, @ref );
    }

    public static void ForgetLater( Guid typeId, Guid key, System.Collections.Generic.IEnumerable<IReferencable> values )
    {
      Guid[] refs = values?.Select( a => a.Ref ).ToArray();
      if( refs != null )
        MemoryCache.Set( ForgetLaterCacheKey( key ), s =>
        {
          s.Value = refs;
          s.AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes( 10 );
        } );
    }

    /// <summary>
    /// Обновляет представления ВСЕХ объектов ВСЕХ справочников и их табличных частей
    /// </summary>
    public static void UpdateAll()
    {
      foreach( var source in Cataloque.GetItems<RefObjectMetadata>() )
      {
        UpdateRefObject( source.Id, Data.Table<IRefObject>( source ) );
        foreach( var tableSrc in source.TableParts )
          if( tableSrc.Referencable )
            UpdateReferencable( tableSrc.Id, Data.Table<IReferencable>( tableSrc ) );
      }
    }

    static void UpdateRefObject<T>( Guid typeId, IQueryable<T> records ) where T : IRefObject
    {
      IQueryable<Record> recs =
        from _ in records
        select new Record
        {
          Ref = _.Ref,
          FamilyRef = _.FamilyRef.IsNull( Guid.Empty ),
          TypeId = typeId,
          Presentation = ( _.Killed ? "\u200C" : "" ) + _.Presentation.IsNull( "" )
        };
      Delete( typeId: typeId );
      recs.Insert( Table(), _ => _ );
      Ragtime.Presentation.Service.Forget( typeId );
    }

    static void UpdateReferencable<T>( Guid typeId, IQueryable<T> records ) where T : IReferencable
    {
      IQueryable<Record> recs =
        from _ in records
        select new Record
        {
          Ref = _.Ref,
          FamilyRef = _.FamilyRef,
          TypeId = typeId,
          Presentation = _.Presentation.IsNull( "" )
        };
      Replace( typeId, recs );
    }

    static void Replace( Guid typeId, IQueryable<Record> records )
    {
      Delete( typeId: typeId );
      records.Insert( Table(), _ => _ );
      Ragtime.Presentation.Service.Forget( typeId );
    }

    #endregion

    #region Schema maintenance

    [InitContent]
    public static void InitContent()
    {
      using( Database.Use( "Main" ) )
      {
        Provider provider = Database.Current.Provider;
        if( provider.ViewExists( VIEW_NAME ) )
          Database.Execute( "DROP VIEW " + provider.Ident( VIEW_NAME ) );
        string command = "CREATE VIEW " + provider.Ident( VIEW_NAME ) + " AS SELECT * FROM " + provider.Ident( RefObject.Record.Metadata.Storage.Name );
        if( provider.Type == ProviderType.SqlServer )
          command += " WITH (NOLOCK)";
        Database.Execute( command );
      }
    }

    #endregion

    #region Метаданные

    public static Ragtime.Metadata.InfoReg Metadata => Cataloque.GetItem<Ragtime.Metadata.InfoReg>( typeof( Record ) );
    public Ragtime.Metadata.InfoReg GetMetadata() => Metadata;

    [Column( "Ref", DataType = DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0, CanBeNull = false )]
    [ColumnDeclaration( Name = "Ref", DataType = DataType.Guid )]
    public System.Guid Ref { get; set; }
    public static Field RefMetadata => Metadata.Fields.Get( "Ref" );

    [Column( "TypeId", DataType = DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 1, CanBeNull = false )]
    [ColumnDeclaration( Name = "TypeId", DataType = DataType.Guid )]
    public System.Guid TypeId { get; set; }
    public static Field TypeIdMetadata => Metadata.Fields.Get( "TypeId" );

    [Column( "FamilyRef", DataType = DataType.Guid, CanBeNull = false )]
    [ColumnDeclaration( Name = "FamilyRef", DataType = DataType.Guid )]
    public System.Guid FamilyRef { get; set; }
    public static Field FamilyRefMetadata => Metadata.Fields.Get( "FamilyRef" );

    [Column( "Presentation", DataType = DataType.NVarChar, CanBeNull = true )]
    [ColumnDeclaration( Name = "Presentation", DataType = DataType.NVarChar, Length = 1000, Null = true )]
    public string Presentation { get; set; }
    public static Field PresentationMetadata => Metadata.Fields.Get( "Presentation" );

    #endregion

    #region Предметные методы. Доступ

    public static ITable<Record> Table() => Database.GetTable<Record>();
    public static ITable<T> Table<T>() where T : Record => Database.GetTable<T>();
    public static ITable<Record> Table( bool withCalculatedFields ) => Database.GetTable<Record>();
    public static RuleSet GetRuleSet( object _entity ) => new RuleSet();

    #endregion

    #region Права доступа

    public static UnsecuredGuard Guard => new UnsecuredGuard();

    #endregion

    #region Поиск

    public static IQueryable<Record> Records() => Table( true );
    public static IQueryable<Record> PermittedRecords() => Records();

    #endregion

    #region Методы экземпляра

    public Record() { }

    #endregion

    #region Получение одиночного объекта/ссылки

    public static Record Get( Guid @ref, Guid typeId )
    {
      Record ret = TryGet( @ref, typeId );
      OperationError.ThrowIf( ret == null, "BD5C7A262C66.Record", "Record: record not found" );
      return ret;
    }

    public static Record TryGet( Guid @ref, Guid typeId ) =>
      PermittedRecords().
      Where( _ => _.Ref == @ref && _.TypeId == typeId ).
      FirstOrDefault();

    #endregion

    #region Запись объекта

    public void Write() => Write( new List<Record>() { this }, rr => { foreach( var r in rr ) Database.InsertOrReplace( r ); } );

    public static void Write( IEnumerable<Record> records ) => Write( records, rr => Database.Merge( rr, 500 ) );

    static void Write( IEnumerable<Record> records, Action<IEnumerable<Record>> doWrite )
    {
      Complete( records );
      Validate( records );

      using( TransactionScope tran = Database.Current.EnterTransaction( System.Data.IsolationLevel.Unspecified ) )
      {
        BeforeWrite.Delegate?.Invoke( records );
        doWrite( records );
        AfterWrite.Delegate?.Invoke( records );
        tran.Commit();
      }
    }

    #endregion

    #region Нормализация

    public static void Complete( IEnumerable<Record> records )
    {
      if( records != null )
        ApplyRules( records );
    }

    public static void ApplyRules( IEnumerable<Record> records )
    {
      if( records != null )
        foreach( Record record in records )
        {
          if( record.Presentation != null && record.Presentation.Length > 1000 )
            record.Presentation = record.Presentation.Substring( 0, 1000 );
        }
    }

    #endregion

    #region Проверка корректности заполнения

    public static void Validate( IEnumerable<Record> records )
    {
      if( records != null )
        foreach( Record record in records )
        {
          ApplicationError.ThrowIf( record.Presentation != null && record.Presentation.Length > 1000, () => "Поле 'Presentation' слишком длинное. " );
        }
    }

    #endregion

    #region Удаление объекта/удаление объектов по условию

    /// <summary>
    /// Удаляет объект из базы данных
    /// </summary>
    public void Delete()
    {
      var f = new Record.Filter() { Ref = this.Ref, TypeId = TypeId };
      Delete( f );
    }

    public static void Delete( Guid? @ref = null, Guid? typeId = null )
    {
      Delete( new Filter() { Ref = @ref, TypeId = typeId } );
    }

    public static void Delete( Filter filter )
    {
      using( TransactionScope tran = Database.Current.EnterTransaction( System.Data.IsolationLevel.Unspecified ) )
      {
        BeforeDelete.Delegate?.Invoke( filter );

        IQueryable<Record> records = Records();

        if( filter.Ref.HasValue )
          records = records.Where( _ => _.Ref == filter.Ref );

        if( filter.TypeId.HasValue )
          records = records.Where( _ => _.TypeId == filter.TypeId );

        if( filter.RefSet != null )
          records = records.Where( _ => filter.RefSet.Contains( _.Ref ) );

        if( filter.TypeIdSet != null )
          records = records.Where( _ => filter.TypeIdSet.Contains( _.TypeId ) );

        records.Delete();

        AfterDelete.Delegate?.Invoke( filter );

        tran.Commit();
      }
    }

    public class Filter
    {
      public Guid? Ref;
      public Guid[] RefSet;
      public Guid? TypeId;
      public Guid[] TypeIdSet;
    }

    #endregion

    #region События

    public static Event<WriteEventHandler<Record>> BeforeWrite = new Event<WriteEventHandler<Record>>();
    public static Event<WriteEventHandler<Record>> AfterWrite = new Event<WriteEventHandler<Record>>();
    public static Event<DeleteEventHandler<Filter>> BeforeDelete = new Event<DeleteEventHandler<Filter>>();
    public static Event<DeleteEventHandler<Filter>> AfterDelete = new Event<DeleteEventHandler<Filter>>();

    #endregion

    #region INITIALIZATION

    [Init]
    static void Initialize()
    {
    }

    #endregion

    #region DataService

    [Service( "Ragtime.RefObject.Record" )]
    internal class ΞDataServiceΞ
    {
      [Method]
      public static void Query( Call call )
      {
        var ds = PermittedRecords().Where( call.TryGetParam<DynamicFilter<Record>>( "filter" ) ).ToArray();
        call.SetResult( ds, new SerializerSettings( ) );
      }
    }

    #endregion

    #region ViewModel

    [System.CodeDom.Compiler.GeneratedCode( "Ragtime", "0" )]
    public class RuleSet : IRuleSet
    {
      public FieldState Ref = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
      public FieldState TypeId = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
      public FieldState FamilyRef = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
      public FieldState Presentation = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };

      public void ForEach( Action<FieldState> action )
      {
        if( action == null ) return;
        action( Ref );
        action( TypeId );
        action( FamilyRef );
        action( Presentation );
      }

      public void ReadOnly() => ForEach( a => a.ReadOnly = true );

      public void TurnRecommendedIntoRequired() => ForEach( a => { if( a.Recommended == true ) a.Required = true; } );
    }

    #endregion
  }

  #endregion

  public class Stub : IReferencable
  {
    public System.Guid Ref { get; set; }
    public System.Guid TypeId { get; set; }
    public System.Guid FamilyRef { get; set; }
    public string Presentation { get; set; }
  }
}
