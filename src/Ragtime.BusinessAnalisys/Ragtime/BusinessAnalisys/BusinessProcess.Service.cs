/*
 * Links business process records to the operation trees that hold their diagrams. A process owns a
 * root operation through OperationRef, and GetDeep walks from any operation up to that root and
 * then to the live or archived process. Two background jobs convert a called process into an
 * inline subprocess and back, rewriting both records and the owner's schema XML inside one
 * transaction. Root operations and the map of archived editions are kept in the shared _Cache with
 * a 15-minute sliding expiry, and the handlers in InitializeCache evict them when operations or
 * editions change.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Microsoft.Extensions.Caching.Memory;
using LinqToDB;
using LinqToDB.Linq;

using Ragtime;
using Ragtime.Client;
using Ragtime.RefObject;
using Ragtime.BusinessAnalisys;
using Ragtime.BusinessAnalisys.Schema;

namespace Ragtime.BusinessAnalisys
{
    public partial class BusinessProcess
    {
        /// <summary>
        /// Cascades lifecycle events from a process to its root operation.
        /// </summary>
        [Runtime.Init]
        private static void Initialize()
        {
            // getOld() supplies the OperationRef, because the row is already gone when AfterDelete
            // fires.
            AfterDelete += ( @ref, getOld ) => Operation.Delete( getOld().OperationRef );
            // The Operation getter loads lazily and stays null for folders, hence the null checks.
            AfterKill += e => { e.Operation?.Kill(); };
            AfterRevive += e => { e.Operation?.Revive(); };
        }

        /// <summary>
        /// Resolves the process shown for diagram element operationId inside parentOperationRef. A
        /// Call element gives the process it targets, and a SubProcess element gives the process
        /// that contains it.
        /// </summary>
        [Ui]
        private static BusinessProcess TryGetProcessOrSubprocess( System.Guid parentOperationRef, System.String operationId, System.String name )
        {
            if( NullOrEmpty.IsNullOrEmpty( parentOperationRef ) ) throw new ArgumentException( nameof( parentOperationRef ) );
            var parent = Operation.Get( parentOperationRef );
            // The match is on the element Id as it appears in the parent's schema, not on its ref.
            var element = parent.GetTerminals( false, false ).FirstOrDefault( a => a.Id == operationId );
            var operation = element as Operation;
            if( element.Type == ElementType.Call )
            {
                if( NullOrEmpty.IsEmpty( operation.TargetRef ) ) throw new ApplicationError( "Бизнес-процесс для вызова не указан" );
                // TryGet includes killed and hidden records, so a call to a killed process still
                // resolves.
                return TryGet( operation.TargetRef, true ) ?? throw new ApplicationError( "Бизнес-процесс для вызова не найден" );
            }
            // The containing process is found through the root of the operation, with archived
            // editions included.
            if( element.Type == ElementType.SubProcess )
            {
                var process = GetDeep( operation, true, true );
                // The element is itself the process root only when OperationRef matches it; in
                // that case the stored record is returned with this operation attached.
                if( process.OperationRef == operation.Ref )
                {
                    process.Operation = operation;
                    return process;
                }
                // Otherwise an unsaved copy carries the owner's identity, version and edition
                // fields, so the UI can open the nested operation under its owning process.
                return new BusinessProcess { Ref = process.Ref, Presentation = process.Presentation, Ver = process.Ver, Edition = process.Edition, IsOldEdition = process.IsOldEdition, Operation = operation };
            }
            // Any element type other than Call or SubProcess cannot be opened as a process.
            throw new OperationError( "F66E8EC602D5", $"Bad element type: {element.Type}" );
        }

        [Ui]
        private static BusinessProcess GetByOperationRef( System.Guid operationRef )
        {
            var operation = Operation.Get( operationRef );
            // Unlike the method above, this one starts from the operation ref alone and includes
            // old editions.
            var process = GetDeep( operation, true, true );
            if( process.OperationRef == operationRef )
            {
                process.Operation = operation;
                return process;
            }
            // For a nested operation the copy keeps only Presentation; Ref stays empty.
            return new BusinessProcess { Presentation = process.Presentation, Operation = operation };
        }

        /// <summary>
        /// Finds the process whose OperationRef is the root of the given operation. The live table
        /// is searched first, then, if lookInEditions is set, the cached edition snapshots. It
        /// returns null only when throwException is false.
        /// </summary>
        public static BusinessProcess GetDeep( Operation operation, bool throwException, bool lookInEditions )
        {
            var rootRef = operation.GetRootRef();
            // Table() applies no Killed or Hidden filter, so killed and hidden processes are found
            // too.
            var result = Table().FirstOrDefault( _ => _.OperationRef == rootRef );
            if( result == null && lookInEditions ) result = GetProcessFromOldEditions( rootRef );
            OperationError.ThrowIf( result == null && throwException, "C5A9CD6E8AF4", $"Business process not found. Operation.Ref={operation.Ref}" );
            return result;
        }
        
        [Ui]
        private static System.String StartConvertToOperation( System.Guid processRef )
        {
            var job = new ConvertToOperationJob( processRef );
            job.Start();
            return job.Id;
        }

        [Ui]
        private static System.String StartConvertToBusinessProcess( System.Guid operationRef )
        {
            var job = new ConvertToProcessJob( operationRef );
            job.Start();
            return job.Id;
        }

        /// <summary>
        /// Turns a process that exactly one Call element targets into a SubProcess inside that
        /// caller. The process record is removed and its operation takes the call's place.
        /// </summary>
        private class ConvertToOperationJob : Jobs.Job<Guid>
        {
            private BusinessProcess _Process;
            
            public ConvertToOperationJob( Guid processRef )
            {
                _Process = Get( processRef );
                // The Id depends only on the job type and the process ref, so both runs of the job
                // for one process get the same Id.
                Id = $"{GetType().FullName}/{_Process.Ref}";
            }
            
            public override string Title => $"{_Process.Name}: преобразование в операцию";
            
            public override Guid Body()
            {
                SetProgress( "Проверка..." );
                // Zero or several callers are rejected before anything is changed.
                var calls = GetCalls();
                if( calls.Count == 0 ) throw new ApplicationError( "На этот бизнес-процесс никто не ссылается, поэтому его невозможно преобразовать в операцию" );
                if( calls.Count > 1 )
                {
                    var message = "На этот бизнес-процесс ссылаются более одного раза, поэтому его невозможно преобразовать в операцию.\n";
                    message += "Найдены следующие ссылки:\n";
                    foreach( var call in calls ) message += $"{call.Presentation}\n";
                    throw new ApplicationError( message );
                }
                // The root operation is captured before the process is detached from it, because
                // the next steps clear _Process.Operation.
                var operation = _Process.Operation;
                OperationError.ThrowIf( operation == null, "E7704AD7850A", "No operation" );
                SetProgress( "Преобразование..." );
                using( var tx = Ragtime.Data.Database.Current.EnterTransaction() )
                {
                    // The process is cut from its operation and stored before deletion (Store, as
                    // Validate refuses a process without its operation). Delete
                    // passes the record itself to AfterDelete, which deletes
                    // getOld().OperationRef; that ref is empty by then, so the operation being
                    // reused survives.
                    _Process.Operation = null;
                    _Process.OperationRef = Guid.Empty;
                    _Process.Store();
                    _Process.Delete();
                    var oldOp = calls[0];
                    // The reused operation takes the call's Id and OwnerRef, so the element
                    // already in the owner's diagram now refers to it.
                    operation.Id = oldOp.Id;
                    operation.OwnerRef = oldOp.OwnerRef;
                    operation.Type = ElementType.SubProcess;
                    // The call operation is deleted; only its Id and owner survive, through the
                    // copied values.
                    Operation.Delete( oldOp.Ref );
                    // The call element sits in the owner's diagram, not in the operation's own.
                    var owner = Operation.Get( operation.OwnerRef );
                    var editor = Schema.Schema.GetEditor( owner.Schema );
                    editor.ChangeElementType( operation.Id, ElementType.SubProcess );
                    editor.ChangeElementName( operation.Id, operation.Name );
                    // The rewritten XML goes back to the owner, and the owner is written before
                    // the operation.
                    owner.Schema = editor.GetXml();
                    owner.Write();
                    operation.Write();
                    tx.Commit();
                }
                // After commit the operation's root is the caller's root, so this returns the
                // calling process. That process is notified and its Ref returned.
                var result = GetDeep( operation, true, false );
                RefObject.Signal.Notify( Metadata.Id, result.FamilyRef, System.Guid.NewGuid() );
                return result.Ref;
            }

            /// <summary>
            /// Scans the operation trees of all non-killed, non-hidden processes for Operation
            /// terminals whose TargetRef is this process.
            /// </summary>
            private IReadOnlyList<Operation> GetCalls()
            {
                var result = new List<Operation>();
                // ToArray runs the query to completion before each process's Operation getter
                // issues its own load.
                foreach( var process in Records().ToArray() )
                {
                    // Folders have no operation and are skipped.
                    if( process.Operation == null ) continue;
                    foreach( var terminal in process.Operation.GetTerminals( true, false ) )
                    {
                        if( terminal is Operation operation ) 
                            if( operation.TargetRef == _Process.Ref ) 
                                result.Add( operation );
                    }
                }
                return result;
            }
        }
        
        /// <summary>
        /// The reverse conversion: a nested operation becomes the root of a new process, and a new
        /// Call element takes its place in the old diagram.
        /// </summary>
        private class ConvertToProcessJob : Jobs.Job<Guid>
        {
            private Operation _Operation;
            
            public ConvertToProcessJob( Guid operationRef )
            {
                _Operation = Operation.Get( operationRef );
                Id = $"{GetType().FullName}/{_Operation.Ref}";
            }
            
            public override string Title => $"{_Operation.Name}: преобразование в бизнес-процесс";
            
            /// <summary>
            /// Everything from the lookup to the schema rewrite happens in one transaction. The
            /// signal is sent after commit.
            /// </summary>
            public override Guid Body()
            {
                using( var tx = Ragtime.Data.Database.Current.EnterTransaction() )
                {
                    var process = GetDeep( _Operation, true, false );
                    // An operation that is already some process's root cannot be converted again.
                    OperationError.ThrowIf( process.OperationRef == _Operation.Ref, "B42AC7ACFA02", "Это и так бизнес-процесс" );
                    // The replacement is created before the original's OwnerRef is cleared, so it
                    // copies the original owner.
                    var operation = new Operation { Id = _Operation.Id, OwnerRef = _Operation.OwnerRef, Name = _Operation.Name };
                    _Operation.OwnerRef = Guid.Empty;
                    // The type must be BusinessProcess before the new process is written, because
                    // validation rejects a process whose operation has any other type.
                    _Operation.Type = ElementType.BusinessProcess;
                    _Operation.Write();
                    // Write runs Complete, which links OperationRef to the operation, and then
                    // Validate; the Ref it assigns becomes the call target.
                    var result = new BusinessProcess();
                    result.OperationRef = _Operation.Ref;
                    result.Operation = _Operation;
                    result.Name = _Operation.Name;
                    result.Write();
                    operation.Type = ElementType.Call;
                    operation.TargetRef = result.Ref;
                    operation.Write();
                    // The element is retyped in the schema of the owning process's root operation,
                    // using the Id it shares with the new call.
                    var editor = Schema.Schema.GetEditor( process.Operation.Schema );
                    editor.ChangeElementType( _Operation.Id, ElementType.Call );
                    process.Operation.Schema = editor.GetXml();
                    process.Operation.Write();
                    tx.Commit();
                    RefObject.Signal.Notify( Metadata.Id, process.FamilyRef, System.Guid.NewGuid() );
                    return result.Ref;
                }
            }

            
        }
        
        /// <summary>
        /// Collects the schemas of a process and of its nested subprocesses, depth-first, for
        /// display.
        /// </summary>
        public class GetSchemasJob : Ragtime.Jobs.Job<GetSchemasJob.Item[]>
        {
            private BusinessProcess _Process;
            
            public GetSchemasJob( BusinessProcess process )
            {
                _Process = process;
            }
            
            public override string Title => "Подготовка схем для процесса: " + _Process.Name;
            
            public override Item[] Body()
            {
                var result = new List<Item>();
                // The root is the Operation of the process passed in; GetSchemas passes a specific
                // edition.
                processNext( _Process.Operation );
                return result.ToArray();
                
                // An operation with no schema is skipped along with all of its subprocesses,
                // because the return comes before the recursion.
                void processNext( Operation op )
                {
                    AddLog( "Подготовка: " + op.Name, ErrorSeverity.Info );
                    if( NullOrEmpty.IsNullOrEmpty( op.Schema ) ) return; // Сюда попадает, если процесс не открывался пользователем.
                    result.Add( new Item { Ref = op.Ref, Name = op.Presentation, Schema = op.Schema } );
                    // Siblings are ordered by Code using CodeComparer, then by Name.
                    foreach( var it in op.GetElements( false, false ).OfType<Operation>()
                        .Where( _ => _.Type == ElementType.SubProcess )
                        .OrderBy( _ => _.Code, CodeComparer.Instance )
                        .ThenBy( _ => _.Name ) )
                        processNext( it );
                }
            }

            /// <summary>
            /// One schema entry: the operation's ref, its Presentation as Name, and its schema
            /// text.
            /// </summary>
            public class Item
            {
                public Guid Ref;
                public String Name;
                public String Schema;
            }
        }
        
        /// <summary>
        /// Orders dotted codes such as 1.2.10 segment by segment as numbers.
        /// </summary>
        private class CodeComparer : IComparer<string>
        {
            public static readonly CodeComparer Instance = new CodeComparer();
            
            /// <summary>
            /// A code with fewer segments sorts first whatever its values, so "9" comes before
            /// "1.1". A null code counts as one empty segment.
            /// </summary>
            public int Compare( string c1, string c2 )
            {
                var s1 = ( c1 ?? "" ).Split( "." );
                var s2 = ( c2 ?? "" ).Split( "." );
                if( s1.Length < s2.Length ) return -1;
                if( s1.Length > s2.Length ) return 1;
                for( int i = 0; i < s1.Length; i++ )
                {
                    // Padding to 10 characters makes text order match numeric order. For "1.10"
                    // against "1.9", the second segments become "0000000010" and "0000000009", so
                    // "1.10" sorts after "1.9". Segments longer than 10 characters are not padded
                    // and compare as plain text.
                    var v1 = s1[i].PadLeft( 10, '0' );
                    var v2 = s2[i].PadLeft( 10, '0' );
                    var r = String.Compare( v1, v2 );
                    if( r != 0 ) return r;
                }
                return 0;
            }
        }
        
        /// <summary>
        /// Runs GetSchemasJob on the requested edition of a process and returns the job Id.
        /// </summary>
        [Ui]
        private static System.String GetSchemas( System.Guid processRef, Int32 edition )
        {
            var job = new GetSchemasJob( GetEdition( processRef, edition ) );
            job.Run().Forget();
            return job.Id;
        }

        /// <summary>
        /// Renumbers the elements of an operation tree.
        /// </summary>
        [Ui]
        private static void Renumber( System.Guid processRef, System.Guid operationRef )
        {
            // An empty operationRef falls back to the process's root operation.
            if( operationRef == Guid.Empty ) operationRef = Table().FirstOrDefault( _ => _.Ref == processRef )?.OperationRef ?? Guid.Empty;
            // This is a no-op when the process is unknown or has no operation.
            if( operationRef == Guid.Empty ) return;
            var operation = Operation.TryGet( operationRef );
            new Operation.Renumber( operation ).Run();
        }

        [Ui]
        private static System.Boolean SetLabel( System.Guid operationRef, System.String id, System.String label )
        {
            return Operation.SetLabel( operationRef, id, label );
        }

        /// <summary>
        /// Both helpers read the cached root operation of any seed operation, so repeated calls
        /// within 15 minutes reuse one Operation instance.
        /// </summary>
        public static IReadOnlyList<IElement> GetElements( Guid seedRef ) => GetRootOperation( seedRef ).GetElements( true, true );
        public static IReadOnlyList<IElement> GetTerminals( Guid seedRef ) => GetRootOperation( seedRef ).GetTerminals( true, true );

        /// <summary> key - OperationRef с последней редакцией, value - snapshot реакции (не BusinessProcess, потому что файлы Schema могут быть очень большими) </summary> 
        public static BusinessProcess GetProcessFromOldEditions( Guid rootOperationRef )
        {
            // Built once and cached under a fixed key: it maps each root OperationRef to a
            // serialized edition snapshot of this type. When several editions share a root ref,
            // the one enumerated last wins.
            var pairs = _Cache.GetOrCreate( GetProcessFromOldEditions_Key(), e =>
            {
                var result = new Dictionary<Guid, String>();
                foreach( var edition in Ragtime.RefObject.Edition.Records().Where( _ => _.OwnerTypeId == Metadata.Id ) )
                {
                    var p = Ragtime.RefObject.Edition.Deserialize<BusinessProcess>( edition.Snapshot );
                    result[p.OperationRef] = edition.Snapshot;
                }

                e.Value = result;
                e.SlidingExpiration = System.TimeSpan.FromMinutes( 15 );
                return result;
            } );
            // Each hit deserializes a new object, so callers never share or mutate the cached
            // data. An unknown root ref gives null.
            return pairs.TryGetValue( rootOperationRef, out var snapshot ) ? Ragtime.RefObject.Edition.Deserialize<BusinessProcess>( snapshot ) : null;
        }
        private static String GetProcessFromOldEditions_Key() => "FC5F0E230D3F";
        
        private static Operation GetRootOperation( Guid seedRef )
        {
            // The seed is resolved to its root first, so every operation in one tree shares a
            // single cache entry.
            var rootRef = Operation.GetRootRef( seedRef );
            return _Cache.GetOrCreate( GetRootOperation_Key( rootRef ), e =>
            {
                var result = Operation.Get( rootRef );
                e.Value = result;
                e.SlidingExpiration = System.TimeSpan.FromMinutes( 15 );
                return result;
            } );
        }
        private static String GetRootOperation_Key( Guid rootRef ) => $"D52B08F856B0:{rootRef}";
        
        /// <summary>
        /// Invalidates the two cache families when their sources change.
        /// </summary>
        [Runtime.Init]
        static void InitializeCache()
        {
            // Storing any operation in a tree evicts the cached root for the ref the event
            // reports.
            Operation.AfterStoreSlave += ( @ref, e ) => _Cache.Remove( GetRootOperation_Key( @ref ) );
            // Only edition writes that include this type reset the edition map.
            Ragtime.RefObject.Edition.AfterWrite += records => { if( records.Any( a => a.OwnerTypeId == Metadata.Id ) ) _Cache.Remove( GetProcessFromOldEditions_Key() ); };
            // A delete filter without an owner type may affect this type, so it also clears the
            // map.
            Ragtime.RefObject.Edition.AfterDelete += filter => { if( !filter.OwnerTypeId.HasValue || filter.OwnerTypeId.Value == Metadata.Id ) _Cache.Remove( GetProcessFromOldEditions_Key() ); };
        }
    }
}
