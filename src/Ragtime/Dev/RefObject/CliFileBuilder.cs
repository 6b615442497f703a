/*
 * Generates a client file for a reference object with two sections written in sequence. The first
 * is a C# part in the main namespace and class, holding the table-like code and the state and
 * transition enums. The second is a COM part holding the same items. A single table-like builder
 * serves both sections, and its GetMethods hook points at this class before any output is written.
 * For the object itself, GetMethods yields pairs made of a C# async wrapper that calls the data
 * service under "Ragtime.RefObject" and a COM declaration whose body blocks on that wrapper.
 */
using System;
using System.Collections.Generic;
using Ragtime.Dev.TableLike;
using Ragtime.Metadata;
namespace Ragtime.Dev.RefObject {
  internal class CliFileBuilder : CliBuilder<DevObject> {
    public CliFileBuilder(DevObject devObject) : base(devObject) { }

    public override void Run() {
      var builder = Helper.NewTableLikeBuilder(this, _.Metadata);
      // The hook is set before RunCs and RunCom so both sections receive the service methods.
      builder.GetMethods = GetMethods;

      Preamble();
      BlankLine();

      using (MainNamespace()) {
        using (MainClass()) {
          builder.RunCs();

          CsStateEnum();
          CsTransitionEnum();
        }
      }

      BlankLine();

      using (ComNamespace()) {
        builder.RunCom();

        ComStateEnum();
        ComTransitionEnum();
      }
    }

    void CsStateEnum() {
      // All four enum writers share this check, so the C# and COM enums are either both present or
      // both absent.
      if (!_.Metadata.HasStateModel) return;

      BlankLine();
      // In this interpolated template, the doubled braces turn into literal braces of the enum
      // body, and LINES expands one documented member per state.
      WriteLine($@"
        public enum {_.Metadata.Name}State {{
          {LINES(_.Metadata.StateModel.States, state => $@"
            {DO<Documentation>(XmlDoc, state.Doc)}
            {state.Name} = {state.Value},
          ")}
        }}
      ");
    }

    void ComStateEnum() {
      if (!_.Metadata.HasStateModel) return;

      BlankLine();

      // The COM enum is documented with the object's own doc, since no separate enum doc is
      // passed.
      XmlDoc(_.Metadata.Doc);
      // The COM name is built from the full name, whereas the C# enum uses only the short Name.
      var enumName = ComFlatten(_.Metadata.FullName + "State");
      ComEnumAttributes(enumName);
      using (WriteBlock($@"public enum {enumName}", " {", "}")) {
        foreach (var state in _.Metadata.StateModel.States) {
          BlankLine();
          XmlDoc(state.Doc);
          WriteLine($@"{state.Name} = {state.Value},");
        }
      }
    }

    void CsTransitionEnum() {
      if (!_.Metadata.HasStateModel) return;
      BlankLine();
      WriteLine($@"
        public enum {_.Metadata.Name}Transition {{
          {LINES(_.Metadata.StateModel.Transitions, transition => $@"
            {DO<Documentation>(XmlDoc, transition.Doc)}
            {transition.Name},
          ")}
        }}
      ");
    }


    void ComTransitionEnum() {
      if (!_.Metadata.HasStateModel) return;
      BlankLine();

      XmlDoc(_.Metadata.Doc);
      var enumName = ComFlatten(_.Metadata.FullName + "Transition");
      ComEnumAttributes(enumName);
      using (WriteBlock($@"public enum {enumName}", " {", "}")) {
        foreach (var transition in _.Metadata.StateModel.Transitions) {
          BlankLine();
          XmlDoc(transition.Doc);
          WriteLine($@"{transition.Name},");
        }
      }
    }

    IEnumerable<CliMethod> GetMethods(ITableLike entity) {
      // This is a reference comparison: nested table-like entities yield nothing, and only the
      // object itself gets these methods.
      if (entity == _.Metadata) {
        var fullName = entity.FullName;

        string comDtoName = $"{ComNamespaceName}.I_{ComFlatten(entity.FullName)}";
        // Inside these interpolated strings, "new {{ … }}" produces an anonymous object literal in
        // the generated code; the COM Create always passes Guid.Empty as the source.
        yield return new CliMethod {
          Description = "Создаем запись",
          CsDefinition = $"public Task<{fullName}> Create(Guid sourceRef, {fullName} init = null) => global::Ragtime.DataService.Client.Current.Call<{fullName}>(\"Ragtime.RefObject\", \"Create\", new {{ typeId=TypeId, sourceRef=sourceRef, init = init }});",
          ComDeclaration = i => $"{comDtoName} {i}Create({comDtoName} init)",
          ComBody = $"=> Create(Guid.Empty, init as {fullName}).GetAwaiter().GetResult() as {comDtoName};"
        };

        // CsDefinition is null, so Copy exists only on the COM side; it reuses the C# Create with
        // the given source and no initial data.
        yield return new CliMethod {
          Description = "Копируем запись",
          CsDefinition = null,
          ComDeclaration = i => $"{comDtoName} {i}Copy(Guid sourceRef)",
          ComBody = $"=> Create(sourceRef, null).GetAwaiter().GetResult() as {comDtoName};"
        };

        // ComDeclaration takes a prefix i that is inserted before the method name, and
        // GetAwaiter().GetResult() blocks until the server call finishes and rethrows its
        // exception unwrapped.
        yield return new CliMethod {
          Description = "Получаем запись",
          CsDefinition = $"public Task<{fullName}> Get(Guid @ref, bool withTableParts = false, int edition = 0) => global::Ragtime.DataService.Client.Current.Call<{fullName}>(\"Ragtime.RefObject\", \"Get\", new {{ typeId=TypeId, @ref=@ref, withTableParts=withTableParts, edition=edition }});",
          ComDeclaration = i => $"{comDtoName} {i}Get(Guid @ref, bool withTableParts, int edition)",
          ComBody = $"=> Get(@ref, withTableParts, edition).GetAwaiter().GetResult() as {comDtoName};"
        };

        // lockId is optional in C# but must be passed explicitly through COM, where it may be
        // null.
        yield return new CliMethod {
          Description = "Получаем запись",
          CsDefinition = $"public Task<{fullName}> Write({fullName} dto, Guid? lockId = null) => global::Ragtime.DataService.Client.Current.Call<{fullName}>(\"Ragtime.RefObject\", \"Write\", new {{ typeId=TypeId, data=dto, lockId=lockId }});",
          ComDeclaration = i => $"{comDtoName} {i}Write({comDtoName} dto, Guid? lockId)",
          ComBody = $"=> Write(dto as {fullName}, lockId).GetAwaiter().GetResult() as {comDtoName};"
        };

        // Delete, Kill and Revive each take a batch of refs and return one BatchResult_Dto per
        // entry, cast to the COM interface array.
        yield return new CliMethod {
          Description = "Удаляем записи",
          CsDefinition = $"public Task<global::Ragtime.Data.BatchResult_Dto[]> Delete(Guid[] refs) => global::Ragtime.DataService.Client.Current.Call<global::Ragtime.Data.BatchResult_Dto[]>(\"Ragtime.RefObject\", \"Delete\", new {{ typeId=TypeId, refs=refs }});",
          ComDeclaration = i => $"{ComNamespaceName}.I_Ragtime_Data_BatchResult_Dto[] {i}Delete(Guid[] refs)",
          ComBody = $"=> Delete(refs).GetAwaiter().GetResult() as {ComNamespaceName}.I_Ragtime_Data_BatchResult_Dto[];"
        };

        yield return new CliMethod {
          Description = "Помечаем записи на удаление",
          CsDefinition = $"public Task<global::Ragtime.Data.BatchResult_Dto[]> Kill(Guid[] refs) => global::Ragtime.DataService.Client.Current.Call<global::Ragtime.Data.BatchResult_Dto[]>(\"Ragtime.RefObject\", \"Kill\", new {{ typeId=TypeId, refs=refs }});",
          ComDeclaration = i => $"{ComNamespaceName}.I_Ragtime_Data_BatchResult_Dto[] {i}Kill(Guid[] refs)",
          ComBody = $"=> Kill(refs).GetAwaiter().GetResult() as {ComNamespaceName}.I_Ragtime_Data_BatchResult_Dto[];"
        };

        yield return new CliMethod {
          Description = "Отменяем пометку на удаление",
          CsDefinition = $"public Task<global::Ragtime.Data.BatchResult_Dto[]> Revive(Guid[] refs) => global::Ragtime.DataService.Client.Current.Call<global::Ragtime.Data.BatchResult_Dto[]>(\"Ragtime.RefObject\", \"Revive\", new {{ typeId=TypeId, refs=refs }});",
          ComDeclaration = i => $"{ComNamespaceName}.I_Ragtime_Data_BatchResult_Dto[] {i}Revive(Guid[] refs)",
          ComBody = $"=> Revive(refs).GetAwaiter().GetResult() as {ComNamespaceName}.I_Ragtime_Data_BatchResult_Dto[];"
        };

        // This string is not interpolated, so its anonymous object uses single braces.
        yield return new CliMethod {
          Description = "Получаем блокировку на редактирование",
          CsDefinition = "public Task<Ragtime.EditLock.Lock> ObtainLock(Guid @ref, Guid ver, Guid id) => global::Ragtime.DataService.Client.Current.Call<global::Ragtime.EditLock.Lock>(\"Ragtime.RefObject\", \"ObtainLock\", new { typeId=TypeId, @ref=@ref, ver=ver, id=id });",
          ComDeclaration = i => $"{ComNamespaceName}.I_Ragtime_EditLock_Lock {i}ObtainLock(Guid @ref, Guid ver, Guid id)",
          ComBody = $"=> ObtainLock(@ref, ver, id).GetAwaiter().GetResult() as {ComNamespaceName}.I_Ragtime_EditLock_Lock;"
        };

        // The COM version returns void and only waits for completion; its id argument is sent as
        // @ref.
        yield return new CliMethod {
          Description = "Освобождаем блокировку",
          CsDefinition = "public Task ReleaseLock(Guid @ref) => global::Ragtime.DataService.Client.Current.Call<global::Ragtime.EditLock.Lock>(\"Ragtime.RefObject\", \"ReleaseLock\", new { typeId=TypeId, @ref=@ref });",
          ComDeclaration = i => $"void {i}ReleaseLock(Guid id)",
          ComBody = "=> ReleaseLock(id).GetAwaiter().GetResult();"
        };

        // NewEdition and DeleteEdition both return the object's DTO, which the COM body casts to
        // the COM interface.
        yield return new CliMethod {
          Description = "Создаем новую редакцию",
          CsDefinition = $"public Task<{fullName}> NewEdition(Guid @ref) => global::Ragtime.DataService.Client.Current.Call<{fullName}>(\"Ragtime.RefObject\", \"NewEdition\", new {{ typeId=TypeId, @ref=@ref }});",
          ComDeclaration = i => $"{comDtoName} {i}NewEdition(Guid @ref)",
          ComBody = $"=> NewEdition(@ref).GetAwaiter().GetResult() as {comDtoName};"
        };

        yield return new CliMethod {
          Description = "Удаляем редакцию",
          CsDefinition = $"public Task<{fullName}> DeleteEdition(Guid @ref) => global::Ragtime.DataService.Client.Current.Call<{fullName}>(\"Ragtime.RefObject\", \"DeleteEdition\", new {{ typeId=TypeId, @ref=@ref }});",
          ComDeclaration = i => $"{comDtoName} {i}DeleteEdition(Guid @ref)",
          ComBody = $"=> DeleteEdition(@ref).GetAwaiter().GetResult() as {comDtoName};"
        };
      }
    }
  }
}
