/*
 * Emits C# RuleSet view-model classes for a table-like entity and, recursively, for its children.
 * Each entity gets a partial class with a nested RuleSet implementing IRuleSet. The RuleSet holds
 * a FieldState per field, or a nested RuleSet for fields typed as table-like metadata items. It
 * also holds a FieldGroupState per explicitly named group, a TableFieldState per child, and
 * optionally a Traits dictionary. The generated ForEach walks all of these, and ReadOnly and
 * TurnRecommendedIntoRequired are built on top of it.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Ragtime.Metadata;

namespace Ragtime.Dev.RuleSet
{
    public class CsBuilder<T>: BackendBuilder<T> where T : DevObject
    {
        /// <summary>
        /// The root entity; Class recurses with child entities, and IsTopLevel compares against
        /// this one.
        /// </summary>
        public readonly ITableLike Entity = null;
        public Func<FieldBase, string> GetFieldType;
        public Action Methods;
        public CsBuilder(Dev.CsBuilder<T> owner, ITableLike entity) : base(owner)
        {
            Entity = entity;
        }
        public override void Run()
        {
            BlankLine(1);
            using (Region("Класс: RuleSet"))
            {
                Class(Entity);
            }
        }
        /// <summary>
        /// Fields of this kind get the referenced type's own generated RuleSet instead of a
        /// FieldState, and ForEach recurses into them.
        /// </summary>
        public bool HasRuleSet(Field f) => f.ValueType.IsMetadataItem && f.ValueType.IsTableLike;
        private bool IsTopLevel(ITableLike e) => e == Entity;

        private void Class(ITableLike entity)
        {
            using (WriteBlock($"public partial class {entity.Name}", " {", "}"))
            {
                GeneratedCodeAttribute();
                // A class that extends another gets the new modifier, so its nested RuleSet hides
                // the inherited one instead of triggering a warning.
                var newIfNotRoot = entity.Extends != null ? "new" : "";
                using (WriteBlock($"public {newIfNotRoot} partial class RuleSet: global::Ragtime.ViewModel.IRuleSet", " {", "}"))
                {
                    // Конструктор:
                    using (WriteBlock($"public RuleSet()"))
                    {
                        // Only groups whose Name is explicitly set get a FieldGroupState; the
                        // field declarations below use the same filter, so every declared group is
                        // assigned here.
                        foreach(var group in entity.FieldGroups.Where(fieldGroup=> fieldGroup[_=>_.Name].Explicit))
                        {
                            // Example: a group over columns A and B emits new[] {A,B}, which
                            // refers to the RuleSet's own FieldState fields; their initializers
                            // have already run by the time the constructor body executes.
                            var fields = group.Flatten().Select(b => b.ColName).Join(",");
                            WriteLine($"{group.Name} = new Ragtime.ViewModel.FieldGroupState(new[] {{{fields}}});");
                        }
                    }
                    // Поля:
                    foreach (var f in entity.Fields)
                    {
                        var typename = "Ragtime.ViewModel.FieldState";
                        // Each flag is written in lower case so it forms a C# literal in the
                        // object initializer, for example ReadOnly=false,Hidden=true.
                        var attr = $"ReadOnly={f.Ui.ReadOnly.ToLower()},Hidden={f.Ui.HiddenInForm.ToLower()},Required={f.IsRequired.ToLower()},Recommended={f.IsRecommended.ToLower()},Disabled=false";
                        if (HasRuleSet(f))
                        {
                            typename = f.ValueType.GetFullName(true) + ".RuleSet";
                            // A nested RuleSet supplies its own defaults, so its initializer stays
                            // empty.
                            attr = "";
                        }
                        // GetFieldType is applied last and wins; returning null keeps the type
                        // chosen above.
                        if (GetFieldType != null) typename = GetFieldType(f) ?? typename;
                        // Internal fields are still declared, but they are excluded from JSON and
                        // skipped by ForEach.
                        if(f.Internal) WriteLine("[Newtonsoft.Json.JsonIgnore]");
                        // Example for a plain field Name: public Ragtime.ViewModel.FieldState Name
                        // = new Ragtime.ViewModel.FieldState() {
                        // ReadOnly=false,Hidden=false,Required=true,Recommended=false,Disabled=false
                        // };
                        WriteLine($"public {typename} {f.ColName} = new {typename}() {{ {attr} }};");
                    }
                    foreach(var group in entity.FieldGroups.Where(fieldGroup=> fieldGroup[_=>_.Name].Explicit))
                        WriteLine($"public Ragtime.ViewModel.FieldGroupState {group.Name};");
                    foreach (var rec in entity.Children)
                        WriteLine($"public Ragtime.ViewModel.TableFieldState<{rec.Name}.RuleSet> {rec.Name} = new Ragtime.ViewModel.TableFieldState<{rec.Name}.RuleSet>(new {rec.Name}.RuleSet()) {{ ReadOnly=false,Hidden=false,Required=false,Recommended=false,Disabled=false, }};");
                    // Every class of an entity whose root uses traits has the Traits field; a class
                    // whose own flag is set has it too, since its ForEach (ClassMethods) reads it.
                    if (Entity.UseTraits || entity.UseTraits)
                        WriteLine(
                            $"public readonly Dictionary<Guid, global::Ragtime.ViewModel.IRuleSet> Traits = new Dictionary<Guid, global::Ragtime.ViewModel.IRuleSet>();");
                    // Методы:
                    ClassMethods(entity);
                }
                // Methods goes into the top-level class only, after its RuleSet and before the
                // nested child classes.
                if (IsTopLevel(entity)) Methods?.Invoke();
                // The recursion runs inside the outer WriteBlock, so each child's class is nested
                // in its parent's partial class.
                foreach (var e in entity.Children) Class(e);
            }
        }

        private void ClassMethods(ITableLike entity)
        {
            var columns = entity.Fields.Where(b => !b.Internal);
            using (WriteBlock("public void ForEach(Action<Ragtime.ViewModel.FieldState> action)"))
            {
                WriteLine("if(action == null) return;");
                foreach (var f in columns)
                    if (!HasRuleSet(f))
                        WriteLine($"action({f.ColName});");
                    else
                        WriteLine($"{f.ColName}.ForEach(action);");
                foreach (var p in entity.Children)
                {
                    WriteLine($"action({p.Name});");
                    // A child table contributes its own state first, and then each of its column
                    // states.
                    WriteLine($"{p.Name}.Columns.ForEach(action);");
                }
                if (entity.UseTraits)
                    WriteLine("foreach(var t in Traits.Values) t.ForEach(action);");
            }
            WriteLine("public void ReadOnly() => ForEach(_ => _.ReadOnly = true);");
            // Example: a field with Recommended=true becomes Required=true; fields whose
            // Recommended is false or null are left as they are.
            WriteLine($"public void TurnRecommendedIntoRequired() => ForEach(_ => {{ if(_.Recommended == true) _.Required = true; }});");
        }
    }
}
