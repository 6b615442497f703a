/*
 * Generates the backend C# for a config object. The table-like builder emits the entity class with
 * the config interface and the Get, Merge, Diff, Complete, Validate and ApplyRules members. The
 * rule-set builder is given GetRuleSet as its method emitter, which writes the static GetRuleSet.
 * Each generated method ends by calling a partial hook such as DoMerge or DoDiff, declared just
 * after it, so hand-written partial code can extend it. Generated Complete runs DoComplete before
 * ApplyRules, and Validate takes its rules from GetRuleSet(this).
 */
using System;
using System.Linq;
using Microsoft.CodeAnalysis;
using Ragtime.Dev.RuleSet;
using Ragtime.Dev.TableLike;
using Ragtime.Metadata;
using Req = System.Runtime.CompilerServices.FormattableStringFactory;
using static Ragtime.Dev.Helper;
using static Ragtime.Utils;

namespace Ragtime.Dev.Config {
  class BackendFileBuilder : BackendBuilder<DevObject> {
    public BackendFileBuilder(DevObject devObject) : base(devObject) { }

    public override void Run() {
      Preamble();

      using(MainNamespace())
      using(MainClass()) {
        Helper.NewTableLikeBuilder(this, _.Metadata, b => {
          // Null turns off table method generation for the config entity. The order of calls in
          // the Methods callback below sets the order of the generated members.
          b.EmitTableMethods = null;
          b.Interfaces = e => new[] { "global::Ragtime.Config.IConfig" };
          b.Methods = e => {
            Api();
            Merge();
            Diff();
            Complete();
            Validate();
            Rules();
          };
        }).Run();

        Helper.NewRuleSetBuilder(this, this._.Metadata, b => b.Methods = () => GetRuleSet(b)).Run();
      }
    }

    bool CanBeUser(ITableLike entity) => entity == _.Metadata && _.Metadata.CanBeUser;

    void Merge() {
      BlankLine();
      using(WriteBlock($"public void Merge(object _from)", " {", "}")) {
        WriteLine($"var from = ({_.Metadata.Name})_from;");
        
        // A source field overwrites this one only when it is not null or empty, so merging a
        // partial config keeps the existing values for any fields it leaves blank.
        foreach(var field in _.Metadata.Fields)
          WriteLine($"if(from.{field.Name}.IsNotNullOrEmpty()) this.{field.Name} = from.{field.Name};");

        WriteLine($"DoMerge(from);");
      }

      WriteLine($"partial void DoMerge({_.Metadata.Name} from);");
    }

    void Diff() {
      BlankLine();
      using(WriteBlock($"public void Diff(object _from)", " {", "}")) {
        WriteLine($"var from = ({_.Metadata.Name})_from;");
        // Fields that are equal in both objects are reset to default, so only the values where
        // this object differs from the other remain. object.Equals treats two nulls as equal.
        foreach (var field in _.Metadata.Fields)
          WriteLine($"if(object.Equals(from.{field.Name}, this.{field.Name})) this.{field.Name} = default;");
        WriteLine($"DoDiff(from);");
      }

      WriteLine($"partial void DoDiff({_.Metadata.Name} from);");
    }

    void Complete() {
      BlankLine();
      using(WriteBlock($"public void Complete()", " {", "}")) {
        // DoComplete runs first so that any values it fills in are seen by ApplyRules.
        WriteLine($@"
          DoComplete();
          ApplyRules();
        ");
      }

      WriteLine($"partial void DoComplete();");
    }

    void Rules() {
      BlankLine();
      using (WriteBlock($"public void ApplyRules()", " {", "}")) {
        // The helper builds the rule-applying statements over all fields and the security
        // settings, with "this" as the target expression.
        WriteLine($"{ApplyRules("this", _.Metadata.Fields, _.Metadata.Security)}");
        WriteLine($"DoApplyRules();");
      }

      WriteLine($"partial void DoApplyRules();");
      WriteLine($"public global::Ragtime.ViewModel.IRuleSet GetRuleSet() => GetRuleSet(this);");
    }

    void GetRuleSet(Dev.RuleSet.CsBuilder<DevObject> builder) {
      BlankLine();
      using (WriteBlock($"public static RuleSet GetRuleSet(object _entity)", " {", "}")) {
        WriteLine($"var entity = _entity as {_.Metadata.Name};");
        WriteLine($"var result = new RuleSet();");

        // When the argument is not this config type, the cast yields null. The result is then an
        // empty rule set, which still goes through TurnRecommendedIntoRequired and skips
        // DoGetRuleSet.
        using (WriteBlock($"if(entity != null)", " {", "}")) {
          // Only fields for which the rule-set builder reports a rule set get an entry, filled
          // from the static GetRuleSet of the field's value type.
          foreach(var field in _.Metadata.Fields.Where(field => builder.HasRuleSet(field)))
            WriteLine($"result.{field.ColName} = {field.ValueType.GetFullName(true)}.GetRuleSet(entity.{field.ColName});");
        }

        WriteLine($"result.TurnRecommendedIntoRequired();");
        WriteLine($"entity?.DoGetRuleSet(result);");
        WriteLine($"return result;");
      }

      WriteLine($"partial void DoGetRuleSet(RuleSet ruleSet);");
    }

    void Validate() {
      BlankLine();
      using (WriteBlock($"public void Validate()", " {", "}")) {
        // The rule set is built before the checks so the generated validation code can refer to it
        // through the ruleSet variable.
        WriteLine($"var ruleSet = GetRuleSet(this);");
        WriteLine($"string location = null;");
        WriteLine($"{Validate("this", _.Metadata.Fields, "ruleSet", "{location}", false)}");
        WriteLine($"DoValidate();");
      }

      WriteLine($"partial void DoValidate();");
    }

    void Api() {
      BlankLine();
      // Emits a static Get that reads the stored instance of this config type from Config.Storage.
      WriteLine($"public static {_.Metadata.Name} Get() => global::Ragtime.Config.Storage.Get<{_.Metadata.Name}>();");
    }
  }
}
