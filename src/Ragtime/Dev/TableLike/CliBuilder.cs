/*
 * Generates the client API for a table-like entity in two forms. RunCs writes a C# API class with
 * a type id and methods, then the entity's DTO code. RunCom writes COM DTOs for the entity and
 * each non-internal child it reaches recursively, plus an interface and co-class for the root
 * entity only. Both forms get their methods through Methods, which takes the CliMethod list from
 * GetMethods and hands each method to a form-specific writer. The interface, co-class and ProgId
 * names all come from the entity's full name.
 */
using System;
using System.Collections.Generic;
using Ragtime.Metadata;

namespace Ragtime.Dev.TableLike
{
  public class CliBuilder<DevObject> : Ragtime.Dev.CliBuilder<DevObject> where DevObject : Ragtime.Dev.DevObject
  {
    public readonly ITableLike Entity = null;

    /// <summary>
    /// The default returns null, which Methods treats as no methods.
    /// </summary>
    public Func<ITableLike, IEnumerable<CliMethod>> GetMethods = new Func<ITableLike, IEnumerable<CliMethod>>(e => null);

    /// <summary>Конструктор</summary>
    public CliBuilder(Ragtime.Dev.CliBuilder<DevObject> owner, ITableLike data) : base(owner) { Entity = data; }

    public string ComInterfaceName(ITableLike entity) => "I_" + ComFlatten(entity.FullName) + "Api";

    public string CoClassName(ITableLike entity) => ComFlatten(entity.FullName) + "Api";

    public string ProgId(ITableLike entity) => GetProgId(entity.FullName) + "Api";

    /// <summary>Запуск генератора</summary>
    public void RunCs()
    {

      // Internal entities get neither an API class nor DTOs.
      if (Entity.Internal) return;
      BlankLine();
      XmlDoc(Entity.Ui.Caption + ": API");
      using (WriteBlock($"public partial class {Entity.Name}Api: {ComNamespaceName}.{ComInterfaceName(Entity)}"))
      {
        TypeId(Entity as IHasId);
        BlankLine();
        Methods(Entity, RunCsMethod);

      }

      var dtoBuilder = new CliDtoBuilder<DevObject>(this);
      dtoBuilder.Entity = Entity;
      dtoBuilder.RunCs();
    }

    public void RunCom()
    {
      RunCom(Entity);
    }

    private void RunCom(ITableLike entity)
    {
      if (entity.Internal) return;

      BlankLine();
      var dtoBuilder = new CliDtoBuilder<DevObject>(this);
      dtoBuilder.Entity = entity;
      dtoBuilder.RunCom();

      // Only the root gets the interface and co-class. The empty co-class derives from the
      // FullName+Api class, so its members come from there.
      if (entity == Entity)
      {
        BlankLine();
        XmlDoc(Entity.Ui.Caption + ": API");
        ComInterfaceAttributes(ComInterfaceName(entity));
        using (WriteBlock($"public partial interface {ComInterfaceName(entity)}"))
        {
          Methods(entity, RunComMethod);
        }
        BlankLine();
        XmlDoc(Entity.Ui.Caption + ": API");
        CoClassAttributes(CoClassName(entity), ProgId(entity));
        using (WriteBlock($"public partial class {CoClassName(entity)}: {(entity.FullName)}Api"))
        {

        }
      }

      // An internal child returns at once, so its own children are skipped as well.
      foreach (var subEntity in entity.Children) RunCom(subEntity);
    }

    private void Methods(ITableLike entity, Action<ITableLike, CliMethod> runMethod)
    {
      var methods = GetMethods?.Invoke(entity) ?? new CliMethod[0];
      foreach (var method in methods)
      {
        BlankLine();
        XmlDoc(method.Description);
        runMethod(entity, method);
      }
    }
    private void RunCsMethod(ITableLike entity, CliMethod method)
    {
      if (method.CsDefinition != null) WriteLine($"{method.CsDefinition}");
      // The declaration is given the qualified interface name as prefix, so the C# class
      // implements the COM member explicitly; both declaration and body are needed.
      if (method.ComDeclaration != null && method.ComBody != null) WriteLine($"{method.ComDeclaration(ComNamespaceName + "." + ComInterfaceName(entity) + ".")} {method.ComBody}");
    }

    private void RunComMethod(ITableLike entity, CliMethod method)
    {
      // The interface form takes an empty prefix and ends with a semicolon in place of a body.
      if (method.ComDeclaration != null) WriteLine($"{method.ComDeclaration("")};");
    }



  }
}
