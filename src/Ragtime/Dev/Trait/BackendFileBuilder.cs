/*
 * Generates a trait's backend source. Inside the main namespace and class it emits, in this order,
 * the table-like code, the diff code, the rule set, the API, the calculation code and one block
 * per table part.
 */
using System;
using System.Linq;

using Ragtime.Metadata;

namespace Ragtime.Dev.Trait {
  class BackendFileBuilder: BackendBuilder<DevObject> {

    public BackendFileBuilder(DevObject devObject) : base(devObject) { }

    public override void Run() {
      Preamble();
      using (MainNamespace()) {
        using (MainClass()) {
          Helper.NewTableLikeBuilder<DevObject>(this, _.Metadata).Run();
          new DiffBuilder<DevObject>(this, _.Metadata).Run();
          RuleSet();
          new ApiBuilder(this).Run();
          Calculation();
          foreach (var part in _.Metadata.TableParts)
            Helper.NewTablePartBuilder<DevObject>(this, part, null).Run();
        }
      }
    }

    /// <summary>
    /// The emitted GetRuleSet casts with "as", so an object of another type yields an empty
    /// RuleSet. Otherwise it copies each field's own rule set, calls the DoGetRuleSet hook, and
    /// makes the whole set read-only when the owner is killed.
    /// </summary>
    void RuleSet() {
      var builder = Helper.NewRuleSetBuilder<DevObject>(this, _.Metadata);
      builder.Methods = () => {
        BlankLine();
        using (WriteBlock($"public static RuleSet GetRuleSet(object _entity)")) {
          WriteLine($@"
            var entity = _entity as {_.Metadata.Name}; 
            var result = new RuleSet();
            if(entity != null) {{
              {LINES(_.Metadata.Fields.Where(field => builder.HasRuleSet(field)), f => $"result.{f.ColName} = {f.ValueType.FullName}.GetRuleSet(entity.{f.ColName});")}
              entity.DoGetRuleSet(result);
            }}
            if(entity?.Owner?.Killed == true) result.ReadOnly();
            return result;
          ");
        }
        // Declared partial void, so an implementation is optional; without one, the call above is
        // dropped by the compiler.
        WriteLine($"partial void DoGetRuleSet(RuleSet ruleSet);");
      };
      builder.Run();
    }

    void Calculation() {
      var b = Helper.NewCalculationBuilder<DevObject>(this);
      // Data service output is turned off for the trait's calculation code.
      b.EmitDataService = false;
      b.Run();
    }

  }
}
