/*
 * Builds TypeScript form classes. FormBuilder writes a class with a type id, path, title, optional
 * icon and priority, then whatever its Body action writes. ListFormBuilder and LookupFormBuilder
 * fill in Base, Path, Title, Priority and Body before the base Run reads them. The list form also
 * writes a SettingsManager class after the form.
 */
using System;
using System.Linq;
namespace Ragtime.Dev.Forms {
  using Ui = Lib.Ragtime.Ui;
  using LookupForm = Lib.Ragtime.LookupForm;
  public class FormBuilder<T>: TsBuilder<T> where T: DevObject {
    public Metadata.ITableLike Entity;
    public string Name;
    public string Base;
    public bool Abstract;
    public string Path;
    public string Title;
    public string Icon;
    public string Priority;
    public Action Body;
    public FormBuilder(TsBuilder<T> owner): base(owner) { }
    public override void Run()
    {
      // Title and Icon default to the entity's UI caption and icon. The icon line is written only
      // when either source gives a value.
      var title = Title ?? $@"ko.observable(""{Entity.Ui.Caption}"")";
      var icon = Icon ?? Entity.Ui.Icon;
      var abs = Abstract ? "abstract" : "";
      BlankLine();
      using (WriteBlock($@"export {abs} class {Name} extends {Base}", " {", "}")) {
        WriteLine($@"
readonly typeId = `{Entity.Id}`;
path: string | `{Path}` = `{Path}`;
title: KnockoutObservable<string> = {title};
");
        if (icon != null)
          WriteLine($@"icon: KnockoutObservable<string> = ko.observable(`{icon}`);");
        if (Priority != null)
          WriteLine($@"priority = `{Priority}`;");
        // Body runs inside the class block, so anything it writes becomes a class member.
        Body?.Invoke();
      }
    }
  }
  /// <summary>Форма списка</summary>
  public class ListFormBuilder<T>: FormBuilder<T> where T: DevObject {
    public const string NAME = "ListForm";
    public string SettingsManagerId;
    /// <summary>
    /// Replace this before Run to change the base class of the generated SettingsManager.
    /// </summary>
    public ImportSymbol SettingsManagerBase = Lib.Ragtime.ListForm.Settings.Manager;
    public ListFormBuilder(TsBuilder<T> owner): base(owner) { Name = NAME; }
    public override void Run()
    {
      // These defaults must be set before base.Run, which reads Base, Path and Title. Values the
      // caller set for those three are kept, but Priority is always overwritten with -1000.
      Base = Base ?? Symbol(Lib.Ragtime.ListForm.ListForm_) + "<Dto, TypeId>";
      Path = Path ?? Entity.FullName+"/List";
      Title = Title ?? $@"ko.observable(""{Entity.Ui.CaptionPlural}"")";
      Priority ="-1000";
      if (SettingsManagerId == null)
        SettingsManagerId = $@"{Entity.Id}/List";
      Body = () => WriteLine($@"
        protected createViewer() {{ return new TableViewer(); }}
        protected createSettingsManager() {{ return new SettingsManager(); }}
      ");
      base.Run();
      if (SettingsManagerId == null)
        SettingsManagerId = $@"{Entity.Id}/List";
      // A non-null result adds a getParametersModel member to the SettingsManager written below.
      var hasParameters = (Entity as Metadata.Item).GetOwnerOrSelf<Metadata.IHasParameters>() != null;
      BlankLine();
      WriteLine($@"
        export class SettingsManager extends {SettingsManagerBase} {{
          readonly id = `{SettingsManagerId}`;
          readonly category = `{Entity.Ui.Caption}`;
          readonly icon = 'far fa-table';
          {IF(hasParameters, 
            () => $@"public getParametersModel() {{ return new Parameters.ItemModel(null) }}")}
          async open(settings: any) {{ const type = await {Lib.Ragtime.Form.getListType}(typeId); if(type) new type().show({{settings}}); }}
          getDataService() {{ return new {Lib.Ragtime.ListForm.Settings.DataService}(new TableViewer()); }}
        }}
      ");
    }
  }
  public class LookupFormBuilder<T>: FormBuilder<T> where T: DevObject {
    public const string NAME = "LookupForm";
    public bool UseServerData = true;
    /// <summary>
    /// Everything is set in the constructor, so FormBuilder's Run is used unchanged. Body is
    /// deferred and runs later inside the class block.
    /// </summary>
    public LookupFormBuilder(TsBuilder<T> owner, Metadata.ITableLike entity): base(owner)
    {
      Entity = entity;
      Name = NAME;
      Path = entity.FullName + "/Lookup";
      Title = $@"ko.observable(`{entity.Ui.Caption ?? "Поиск"}`)";
      Priority = "-1000";
      Base = Symbol(Lib.Ragtime.LookupForm.LookupForm_)+"<Dto>";
      Body = () => {
        var Viewer = Lib.Ragtime.Ui.TableViewer.TableViewer_;
        string rowId = null;
        // rowId follows the key. One field named Id gives 'Id', fields A and B give ['A','B'], and
        // no key fields leave rowId null, so the rowId line is omitted.
        var keyFields = Entity.Key.GetFields();
        if (keyFields.Count == 1)
          rowId = $"'{keyFields[0].Name}'";
        else if (keyFields.Count > 1)
          rowId = $"[{keyFields.Select(b => $"'{b.Name}'").Join(",")}]";
        WriteLine($@"
          protected createViewer(): {Viewer} {{ 
            return new {Viewer}({{ 
              id: ""{Entity.Id}/Lookup"",
              {IF(rowId != null, () => $@"rowId: {rowId},")}
              {IF(UseServerData, () => $@"data: {Lib.Ragtime.Ui.TableViewer.ServerSideDataSource}.standard(`{entity.FullName}`, `{entity.Id}`),")}
              itemModel: new ItemModel(null)
            }}) 
          }}
        ");
      };
    }
  }
}
