/*
 * Generates TypeScript source for a table viewer bound to an entity: an empty TableViewerOptions
 * subclass, then a TableViewer class whose constructor fills default data. Run first fills any
 * unset data feature from Entity, then builds the row id expression and the server-side data
 * source flags, then writes both classes. The WriteDefaultData and Body callbacks let the caller
 * extend the default data and the class body. Entity must be set before Run.
 */
using System;
using System.Linq;
using Ragtime.Metadata;
using static Ragtime.Dev.Lib.Ragtime.Ui;

namespace Ragtime.Dev.TableViewer {
  public class TsBuilder<T>: Ragtime.Dev.TsBuilder<T> where T: DevObject {
    /// <summary>
    /// ServerSide starts as true; when false, the data source property is not written and every
    /// DataFeatures flag is ignored.
    /// </summary>
    public readonly DataFeatures Data = new DataFeatures { ServerSide = true };
    public readonly FeatureItems Features = new FeatureItems();
    /// <summary>
    /// A null flag is filled from Entity in Run; a set value overrides what the entity reports.
    /// </summary>
    public class DataFeatures {
      public bool ServerSide;
      public bool? Hierarchical;
      public bool? SupportsFulltextLookup;
      public bool? ProvidesNodeId;
      public bool? RequiresInstance;
    }
    public class FeatureItems {
      public bool? EnableColumnsPanel;
      public bool? EnableFilterPanel;
      public bool? EnableGrouping;
      public bool? EnablePivotMode;
      public bool? EnableFilters;
      public bool? EnableChart;
      public bool? EnableExport;
      public bool? EnableDrillDown;
      public bool? EnableTotals;
    }
    /// <summary>
    /// Run reads this without a null check, so it must be assigned before Run.
    /// </summary>
    public ITableLike Entity;
    /// <summary>
    /// Null falls back to the library TableViewer class with a Dto type argument.
    /// </summary>
    public string     ViewerBase;
    public string     OptionsBase;
    /// <summary>
    /// Runs inside the TableViewer class block, after the constructor and options getter, so it can
    /// append members.
    /// </summary>
    public Action     Body;
    /// <summary>
    /// Passed to DO at the end of the setDefaultData object literal, after the generated
    /// properties.
    /// </summary>
    public Action     WriteDefaultData;
    public TsBuilder(Ragtime.Dev.TsBuilder<T> owner): base(owner) { }
    public override void Run() {
      // An entity that does not implement IHierarchical is treated as not hierarchical.
      if(!Data.Hierarchical.HasValue) Data.Hierarchical = (Entity as IHierarchical)?.Hierarchical ?? false;
      if(!Data.SupportsFulltextLookup.HasValue) Data.SupportsFulltextLookup = Entity.UseFulltextLookup;
      if(!Data.ProvidesNodeId.HasValue) Data.ProvidesNodeId = !Entity.Key.IsEmpty;
      // With no key fields rowId stays null and no rowId property is written. One field Id gives
      // "Id" in double quotes. Fields A and B give ['A','B'].
      string rowId;{
        var names = Entity.Key.GetFieldNames();
        if(names.Count == 0)
          rowId = null;
        else if(names.Count == 1)
          rowId = "\"" + names[0] + "\"";
        else
          rowId = "[" + Ragtime.Utils.Join(names.Select(b => "'" + b + "'"), ",") + "]";
      }
      var tvOptions = OptionsBase ?? Symbol(Lib.Ragtime.Ui.TableViewer.Options);
      BlankLine(1);
      using(WriteBlock($@"export class TableViewerOptions extends {tvOptions}", " {", "}")) { }
      var tvBase = ViewerBase ?? Symbol(Lib.Ragtime.Ui.TableViewer.TableViewer_) + "<Dto>";
      // Only true flags are written, each with a trailing comma. Hierarchical and ProvidesNodeId
      // set give "hierarchical: true,providesNodeId: true,".
      var dataFeatures = "";
      if(this.Data.ServerSide) {
        if(Data.Hierarchical == true) dataFeatures += "hierarchical: true,";
        if(Data.SupportsFulltextLookup == true) dataFeatures += "supportsFulltextLookup: true,";
        if(Data.ProvidesNodeId == true) dataFeatures += "providesNodeId: true,";
        if(Data.RequiresInstance == true) dataFeatures += "requiresInstance: true,";
      }
      BlankLine(1);
      using(WriteBlock($@"export class TableViewer extends {tvBase}", " {", "}")) {
        // Feature switches left null are not written, leaving the viewer's own defaults in force;
        // set ones are emitted as the boolean literals true or false.
        WriteLine($@"
readonly typeId = `{@_.Metadata.Id}`;
constructor(options?: {Lib.Ragtime.Types.Observables}<TableViewerOptions>, children?: any[], optionsType?: Function) {{
  super(options, children, optionsType || TableViewerOptions);
  const itemModel = new ItemModel(null);
  this.options.setDefaultData({{ 
    itemModel, 
    {IF(Data.ServerSide, () => $@"data: {Lib.Ragtime.Ui.TableViewer.ServerSideDataSource}.standard(`{@_.Metadata.FullName}`, `{Entity.Id}`, {{ {dataFeatures} }}),")}
    {IF(rowId != null, () => $@"rowId: {rowId},")}
    {IF(Features.EnableColumnsPanel      .HasValue, () => $"enableColumnsPanel: `{Features.EnableColumnsPanel      .Value}`,")}
    {IF(Features.EnableFilterPanel       .HasValue, () => $"enableFilterPanel: `{Features.EnableFilterPanel       .Value}`,")}
    {IF(Features.EnableGrouping          .HasValue, () => $"enableGrouping: `{Features.EnableGrouping          .Value}`,")}
    {IF(Features.EnablePivotMode         .HasValue, () => $"enablePivotMode: `{Features.EnablePivotMode         .Value}`,")}
    {IF(Features.EnableFilters           .HasValue, () => $"enableFilters: `{Features.EnableFilters           .Value}`,")}
    {IF(Features.EnableChart             .HasValue, () => $"enableChart: `{Features.EnableChart             .Value}`,")}
    {IF(Features.EnableExport            .HasValue, () => $"enableExport: `{Features.EnableExport            .Value}`,")}
    {IF(Features.EnableDrillDown         .HasValue, () => $"enableDrillDown: `{Features.EnableDrillDown         .Value}`,")}
    {IF(Features.EnableTotals            .HasValue, () => $"enableTotals: `{Features.EnableTotals            .Value}`,")}
    {DO(WriteDefaultData)}
  }});
  this.addColumnsAndGroups(itemModel, false);
}}
get options(): {IOptions}<TableViewerOptions> {{ return super.options as {IOptions}<TableViewerOptions> }}
");
        // Runs after the fixed members have been written, still inside the class braces.
        Body?.Invoke();
      }
    }
  }
}
