/*
 * Generates the backend source for a reference object. It writes a preamble, then, inside the main
 * namespace and class, the table-like members, parameters, rule set, one builder per technology,
 * and the table-part code. After the namespace closes, it writes table-viewer support. Every
 * sub-builder gets this builder as owner and writes into the same output, so the order of calls in
 * Run is the order of the generated code.
 */
using System;
using System.Linq;
using Ragtime.Metadata;
using Ragtime.Dev.RuleSet;
using Ragtime.Dev.TableViewer;

namespace Ragtime.Dev.RefObject {
  class BackendFileBuilder: BackendBuilder<DevObject> {
    public BackendFileBuilder(DevObject devObject) : base(devObject, null) { }

    public override void Run() {
      Preamble();

      using (MainNamespace()) {
        using (MainClass()) {        
          Helper.NewTableLikeBuilder(this, @_.Metadata).Run();
          Parameters();
          RuleSet();

          new ApiBuilder(this).Run();
          new SecurityBuilder(this).Run();
          new DiffBuilder<DevObject>(this, @_.Metadata).Run();
          new NumeratorBuilder(this).Run();
          new EditionsBuilder(this).Run();
          new DiscussionBuilder(this).Run();
          new AttachmentBuilder(this).Run();
          new ExternalRefBuilder(this).Run();
          new HistoryBuilder(this).Run();
          new StateModelBuilder(this).Run();
          new MotionBuilder(this).Run();
          new HierarchyBuilder(this).Run();
          new FullTextLookupBuilder(this).Run();
          Helper.NewCalculationBuilder(this).Run();
          new TraitBuilder(this).Run();
          new SlavesBuilder(this).Run();
          new ImportExportBuilder(this).Run();

          // Table parts are built last inside the main class, and each one receives the owning
          // object's security settings.
          foreach(var tablePart in @_.Metadata.TableParts)
            Helper.NewTablePartBuilder(this, tablePart, @_.Metadata.Security).Run();
        }
      }
      // Runs after both using blocks have closed, so the viewer code ends up outside the main
      // namespace and class.
      TableViewerSupport();
    }

    void Parameters() {
      BlankLine();
      using(WriteBlock($"partial class {@_.Metadata.Name}"," {","}")) {
        Helper.NewParametersBuilder(this, @_.Metadata.Parameters).Run();
        BlankLine();
        // The generated ApplyParameters completes and validates the parameters before filtering,
        // drops killed rows unless WithKilled is set, and then lets the static partial
        // DoApplyParameters hook adjust the query last.
        using(WriteBlock($"public static IQueryable<{@_.Metadata.Name}> ApplyParameters(IQueryable<{@_.Metadata.Name}> data, Parameters parameters)", " {","}")) {
          WriteLine(@$"
            parameters.Complete();
            parameters.Validate();
            data = data.Where(parameters.GetFilter<{@_.Metadata.Name}>());
            if(!parameters.WithKilled) data = data.Where(_ => !_.Killed);
            DoApplyParameters(ref data, parameters);
            return data;
          ");
        }
        WriteLine($"static partial void DoApplyParameters(ref IQueryable<{@_.Metadata.Name}> data, Parameters parameters);");
      }
    }

    void RuleSet() {
      var builder = Helper.NewRuleSetBuilder(this, @_.Metadata);
      // The method body is handed over as a callback, assigned before builder.Run so the rule-set
      // builder can invoke it.
      builder.Methods = () => {
        BlankLine();
        using(WriteBlock($"public static RuleSet GetRuleSet(object _entity)")) {
          // The as-cast leaves entity null for any other type. The generated code then skips field
          // and trait rules and uses null-conditional access for the rest.
          WriteLine($"var entity = _entity as {@_.Metadata.Name};");
          WriteLine($"var result = new RuleSet();");

          using(WriteBlock($"if(entity != null)")) {
            foreach(var field in @_.Metadata.Fields.Where(field=>builder.HasRuleSet(field))) {
              WriteLine($"result.{field.ColName} = {field.ValueType.GetFullName(true)}.GetRuleSet(entity.{field.ColName});");
            }
            // Each active trait stores its rule set under its TypeId, so a later trait with the
            // same id overwrites an earlier one.
            WriteLine($"foreach(var trait in entity.ΞTraits.GetActive(entity)) result.Traits[trait.TypeId] = trait.GetRuleSet();");
          }

          if(@_.Metadata.HasStateModel) {
            // Secured objects pass their Guard into the state lookup, and with editions enabled an
            // old edition is looked up as archived.
            var guard = @_.Metadata.Secured ? "Guard" : "null";
            var archive = @_.Metadata.UseEditions ? "entity?.IsOldEdition??false" : "false";
            WriteLine(@$"
              var result_State = Ragtime.StateModel.ViewModel.GetState(entity, GetStateModel(entity), (int?)(entity?._State), {guard}, archive:{archive});
              result._State = result_State;
              if(result_State.State?.ReadOnly == true) result.ReadOnly();
              result._State.Hidden = `{@_.Metadata.StateField.Ui.HiddenInForm}`;
              result._State.ReadOnly = `{@_.Metadata.StateField.Ui.ReadOnly}`;
              if(result_State.State?.Draft == false) result.TurnRecommendedIntoRequired();
            ");
          }
          else WriteLine($"result.TurnRecommendedIntoRequired();");
          // The DoGetRuleSet hook runs before the killed, edition and numerator rules below, so
          // those read-only settings override anything the hook sets.
          WriteLine($"entity?.DoGetRuleSet(result);");

          if(@_.Metadata.IsDocument && @_.Metadata.HasComment)
            WriteLine($"result.Comment.ReadOnly = false;");

          // The edition lines emitted next start with else, so they must follow this if directly.
          // A killed entity is made read-only, and the edition checks are then skipped.
          WriteLine($"if(entity?.Killed == true) result.ReadOnly();");

          if(@_.Metadata.UseEditions) WriteLine(@$"
            else if(entity?.IsOldEdition == true) result.ReadOnly();
            else if(entity?.HasDraft == true) result.ReadOnly();
          ");

          if(@_.Metadata.HasStateModel) WriteLine(@$"if(result_State.State?.Draft == false) result.TurnRecommendedIntoRequired();");

          if(@_.Metadata.HasNumerators) {
            // Numerated fields whose numerator forbids user-entered numbers are always read-only
            // in the generated rule set.
            foreach(var field in @_.Metadata.NumeratedFields.Where(f=>!f.Numerator.AllowUserNums)) {
              WriteLine($"result.{field.Name}.ReadOnly = true;");
            }
          }

          WriteLine($"return result;");
        }
        WriteLine($"partial void DoGetRuleSet(RuleSet ruleSet);");
      };
      builder.Run();
    }

    /// <summary>
    /// Returns a deferred writer that emits the records line only when the viewer builder invokes
    /// it. With null parameters, the query is the permitted records with no parameter filtering.
    /// </summary>
    Action DoGetRecords(ITableLike entity, Metadata.Parameter.Collection parameters) => () => {
      if(parameters != null)
        WriteLine($"var records = global::{entity.FullName}.ApplyParameters(global::{entity.FullName}.PermittedRecords(true), args.Parameters);");
      else
        WriteLine($"var records = global::{entity.FullName}.PermittedRecords(true);");
    };

    Action DoGetStat(ITableLike entity) => () => {
      // The query groups every row under the constant key 1, so a single group yields the count
      // and one sum per total field. An empty result yields no group, which reads as zero.
      var totals = entity.Fields.Where(f=>@_.GetTotals(f)).ToArray();
      WriteLine(@$"
            var filter = call.TryGetParam<global::Ragtime.TableViewer.TableFilter<global::{entity.FullName}>>(""filter"");
            var subsetFilter = call.TryGetParam<global::Ragtime.Data.DynamicFilter<global::{entity.FullName}>>(""subsetFilter"");
            var parameters = call.TryGetParam<global::{entity.FullName}.Parameters>(""parameters"");
            var query = global::{entity.FullName}.PermittedRecords();
            if(parameters != null)
              query = global::{entity.FullName}.ApplyParameters(query, parameters);
            query = query.Where(subsetFilter).Where(filter);

            var sums = (from p in query group p by 1 into g select new {{
              __Count = g.Count(),
              {LINES(totals, f=> $@"{f.Name} = g.Sum(f => f.{f.Name})", ",")}
            }}).FirstOrDefault();
            result.Count = sums?.__Count ?? 0;
            {LINES(totals, f => $@"result.Sums.Add(new Ragtime.ViewModel.SumItem {{ Name=`{f.Name}`, Value=(double)(sums?.{f.Name} ?? 0) }});")}
        ");
    };

    void TableViewerSupport() {
      WriteTableViewer(@_.Metadata, @_.Metadata.Parameters, true);

      foreach(var tablePart in @_.Metadata.TableParts)
        WriteTableViewer(tablePart, null, false);

      // Only the object itself gets parameters and statistics. Table parts pass null parameters
      // and no stat callback, and node records never apply parameters.
      void WriteTableViewer(ITableLike entity, Ragtime.Metadata.Parameter.Collection parameters, bool withStat) {
        var builder = Helper.NewTableViewerBuilder(this, entity);
        builder.Parameters = parameters;
        builder.DoGetRecords = DoGetRecords(entity, parameters);
        builder.DoGetNodeRecords = DoGetRecords(entity, null);
        if(withStat) builder.DoGetStat = DoGetStat(entity);
        builder.Run();
      }

    }
  }
}
