/*
 * Generates the TypeScript web module for a reference object. After the preamble and header,
 * internal objects get nothing more. Otherwise the module gets metadata access and the parameters,
 * and then a table-like builder runs. That builder's factories decide, for the object itself and
 * for each table part, which models, viewers and forms are emitted; a factory returns null where a
 * piece is not wanted. The API functions and, if present, the state model are written last.
 */
using System;
using System.Linq;
using Ragtime.Dev.TableLike;
using Ragtime.Dev.Forms;
using Ragtime.Dev.Parameters;
using Ragtime.Dev.TableViewer;
using Ragtime.Dev.ViewModel;

namespace Ragtime.Dev.RefObject
{
    class WebFileBuilder : WebBuilder<DevObject>
    {
        public WebFileBuilder(DevObject devObject)
          : base(devObject)
        {
        }

        public override void Run()
        {
            Preamble();
            Header();

            if (_.Metadata.Internal)
                return;

            GetMetadata();

            Helper.NewParametersBuilder(this, _.Metadata.Parameters).Run();

            var builder = Helper.NewTableLikeBuilder(this, _.Metadata);
            // The top-level object uses the non-generic item model builder; other entities get the
            // generic one bound to their entity.
            builder.ItemModel = e => TopLevel(e)
                ? new ItemModelBuilder(this)
                : new ItemModelBuilder<DevObject>(this) { Entity = e };
            // The table viewer and the list, item and folder forms exist only for the top-level
            // object. Lookup forms are written for every entity, and table part viewers only for
            // table parts.
            builder.TableViewer = e => IfTopLevel(e, () => new TableViewerBuilder(this));
            builder.ListForm = e => !TopLevel(e)
                ? null
                : Helper.NewListFormBuilder(this, b =>
                  {
                      b.Entity = e;
                      // The list form base is the library ListForm_ symbol specialized with the
                      // module's Dto and TypeId.
                      b.Base = Symbol(Lib.Ragtime.RefObject.ListForm.ListForm_) + "<Dto,TypeId>";
                  });
            builder.ItemForm = e => IfTopLevel(e, () => new ItemFormBuilder(this).ItemForm);
            builder.FolderForm = e => IfTopLevel(e, () => new ItemFormBuilder(this).FolderForm);
            builder.LookupForm = e => new LookupFormBuilder(this, e);
            builder.TablePartViewer = e => TablePart(e)
                ? new TablePartViewerBuilder(this, e as Metadata.TablePart)
                : null;
            builder.Run();

            ApiMethods();
            StateModel();
        }

        bool TopLevel(Metadata.ITableLike e) => e == _.Metadata;
        bool Referencable(Metadata.ITableLike e) => e is Metadata.TablePart tp && tp.Referencable;
        bool TablePart(Metadata.ITableLike e) => e is Metadata.TablePart;

        T IfTopLevel<T>(Metadata.ITableLike e, Func<T> true_, Func<T> false_ = null)
          => (TopLevel(e) ? true_ : false_) is Func<T> f ? f() : default;

        void ApiMethods()
        {
            var call = Lib.Ragtime.DataService.Call;
            var hbe = Lib.Ragtime.RefObject.handleBatchErrors;
            var batchResultDto = Lib.Ragtime.RefObject.BatchResultDto;
            BlankLine();
            // Each function calls the Ragtime.RefObject service and passes typeId. Delete, Kill
            // and Revive wrap the call in the batch error handler.
            WriteLine($@"
        export function Create(sourceRef: string, init?: Dto): Promise<Dto> {{ return {call}<Dto>('Ragtime.RefObject', 'Create', {{ typeId, sourceRef, init }}); }}
        export function Get(ref: string, withTableParts: boolean = false, edition?: number): Promise<Dto> {{ return {call}<Dto>('Ragtime.RefObject', 'Get', {{ typeId, ref, withTableParts, edition }}); }}
        export function Write(dto: Dto, lockId?: string): Promise<Dto> {{ return {call}<Dto>('Ragtime.RefObject', 'Write', {{ typeId, data: dto, lockId }}); }}
        export function Delete(refs: string[]): Promise<{batchResultDto}> {{ return {hbe}({call}<{batchResultDto}>('Ragtime.RefObject', 'Delete', {{ typeId, refs }})) }}
        export function Kill(refs: string[]): Promise<{batchResultDto}> {{ return {hbe}({call}<{batchResultDto}>('Ragtime.RefObject', 'Kill', {{ typeId, refs }})) }}
        export function Revive(refs: string[]): Promise<{batchResultDto}> {{ return {hbe}({call}<{batchResultDto}>('Ragtime.RefObject', 'Revive', {{ typeId, refs }})) }}
        export function ObtainLock(ref: string, ver: string, id: string): Promise<{Lib.Ragtime.EditLock.Dto}> {{ return {call}<{Lib.Ragtime.EditLock.Dto}>('Ragtime.RefObject', 'ObtainLock', {{ typeId, ref, ver, id }}); }}
        export function ReleaseLock(id: string): Promise<void> {{ return {call}<void>('Ragtime.RefObject', 'ReleaseLock', {{ typeId, id }}); }}
        export function NewEdition(ref: string): Promise<Dto> {{ return {call}<Dto>('Ragtime.RefObject', 'NewEdition', {{ typeId, ref }}); }}
        export function DeleteEdition(ref: string): Promise<Dto> {{ return {call}<Dto>('Ragtime.RefObject', 'DeleteEdition', {{ typeId, ref }}); }}
      ");

            // Query calls the object's own service by full name, using a method name of Query
            // followed by the Id formatted with N. Each table part gets the same function in a
            // nested namespace, using its own Id.
            WriteLine($@"export function Query(filter?: any[]): Promise<Dto[]> {{ return {call}<Dto[]>('{_.Metadata.FullName}', 'Query{_.Metadata.Id:N}', {{ filter }}); }}");

            foreach (var tp in _.Metadata.TableParts)
                WriteLine($@"
          export namespace {tp.Name} {{
            export function Query(filter?: any[]): Promise<Dto[]> {{ return {call}<Dto[]>('{_.Metadata.FullName}', 'Query{tp.Id:N}', {{ filter }}); }}
          }}
        ");
        }

        void StateModel()
        {
            if (!_.Metadata.HasStateModel)
                return;

            // Declares Dto again so that TypeScript interface merging adds the optional State
            // field to the Dto emitted earlier.
            WriteLine($@"
        export interface Dto {{
          /** Базовое состояние (очищенное от пользовательской кастомизации) */
          State?: State;
        }}
      ");

            var enumBuilder = Helper.NewEnumBuilder(this, _.Metadata.StateModel.StateEnum);
            // The state enum is emitted under the fixed name State, which the Dto field above
            // refers to.
            enumBuilder.Name = "State";
            enumBuilder.Run();
            BlankLine();
            // Transition accepts the known transition names plus any string. For example, members
            // Approve and Reject give 'Approve' | 'Reject' | string.
            var transition = Utils.Join(_.Metadata.StateModel.TransitionEnum.Members.Select(b => $"'{b.Name}'")
              .Append("string"), " | ");
            WriteLine($"/** Имена переходов статусной модели */");
            WriteLine($"export type Transition = {transition};");
            BlankLine();

            var call = Lib.Ragtime.DataService.Call;
            // Imports the Ragtime.Metadata module as a namespace to type the state model result.
            var metadata = Symbol(new ImportSymbol("Ragtime.Metadata", "*"));
            WriteLine($"export function ExecuteTransition(ref: string, name: string, comment: string): Promise<Dto> {{ return {call}<Dto>('Ragtime.RefObject', 'ExecuteTransition', {{ typeId, ref, name, comment }}); }}");
            WriteLine($"export function GetStateModel(): Promise<{metadata}.StateModel> {{ return {call}<{metadata}.StateModel>('Ragtime.RefObject', 'GetStateModel', {{ typeId }}) }}");
        }
    }
}
