/*
 * Generates the C# class for a parameter collection. The class is partial, derives from Extends,
 * and holds a static Metadata accessor, one member group per parameter, and Complete, Validate and
 * GetFilter overrides. Each member group ends with a static {Name}Metadata lookup, which the
 * traced getter relies on. TraceRequested, MetadataPath and Extends are read while the text is
 * written in one pass, so they must be set before Run.
 */
using System;
using System.Linq;
using Ragtime.Metadata;

namespace Ragtime.Dev.Parameters
{
    public class CsBuilder<T> : BackendBuilder<T>
      where T : DevObject
    {
        public readonly Parameter.Collection Parameters;
        public bool TraceRequested;
        public string MetadataPath;
        /// <summary>
        /// Base class of the generated class; when it is null, no base clause is written.
        /// </summary>
        public string Extends = "Ragtime.Data.Parameters";

        public CsBuilder(Ragtime.Dev.CsBuilder<T> owner, Parameter.Collection data)
          : base(owner) => Parameters = data;

        public override void Run() => Class();

        void Class()
        {
            BlankLine(2);
            XmlDoc("summary", Parameters.Name);
            MetadataAttribute(Parameters);
            using (WriteScope(ClassDeclaration, RBrace))
            {
                MetadataMember();
                WriteEach(Parameters, ClassMember);
                Complete();
                Validate();
                GetFilter();
            }
        }

        public void ClassDeclaration()
        {
            Write($@"public partial class {Parameters.Name}");
            if (Extends != null)
                Write($@": {Extends}");
            Write($@" {{");
        }

        void MetadataMember()
        {
            BlankLine();
            // Nested types report their names with '+', which is not valid in C# source, so it is
            // replaced by '.'.
            var type = Parameters.GetType().FullName.Replace('+', '.');
            // An explicit MetadataPath takes precedence over the path derived from the collection.
            var metadataPath = MetadataPath ?? GetMetadataPath(Parameters);
            WriteLine($@"public static {type} Metadata => {metadataPath};");
        }

        void Complete()
        {
            BlankLine();
            using (WriteBlock($@"public override void Complete()", " {", "}"))
            {
                foreach (var p in Parameters)
                {
                    // Only parameters with a default value get a line. The HasValue guard keeps
                    // any value the caller has already set.
                    if (Utils.IsNullOrEmpty(p.DefaultValue))
                        continue;
                    WriteLine($@"if(!HasValue(`{p.Name}`)) this.{p.Name} = {p.DefaultValue};");
                }
                // DoComplete is a partial method hook, so the call is removed at compile time when
                // no other part implements it.
                WriteLine($@"DoComplete();");
            }
            WriteLine($@"partial void DoComplete();");
        }

        void Validate()
        {
            BlankLine();
            using (WriteBlock($@"public override void Validate()", " {", "}"))
            {
                // Required parameters are checked against the collection's metadata before the
                // custom DoValidate hook runs.
                WriteLine($@"ValidateRequired(Metadata);");
                WriteLine($@"DoValidate();");
            }
            WriteLine($@"partial void DoValidate();");
        }

        void GetFilter()
        {
            BlankLine();
            using (WriteBlock($@"public Ragtime.TableViewer.TableFilter GetFilter<T>()", " {", "}"))
            {
                WriteLine($@"return base.GetFilter<T>(Metadata);");
            }
        }

        void ClassMember(Parameter p)
        {
            BlankLine();
            XmlDoc(p.Doc);

            // With TraceRequested set, each read of the getter records the parameter's metadata in
            // Requested, and the value lives in a Ξ-prefixed backing field.
            if (!TraceRequested)
                WriteLine($@"public {p.Type} {p.Name} {{ get; set; }}");
            else
            {
                WriteLine($@"public {p.Type} {p.Name} {{ get {{ Requested.Add({p.Name}Metadata); return Ξ{p.Name}; }} set {{ Ξ{p.Name} = value; }} }}");
                WriteLine($@"private {p.Type} Ξ{p.Name};");
            }

            if (p.IsPresentable)
            {
                // Presentation text is string with Get, or string[] with GetMany when the value
                // type is an array.
                var type = p.ValueType.IsArray ? "string[]" : "string";
                var method = p.ValueType.IsArray ? "GetMany" : "Get";
                // The first argument to the presentation service depends on the kind of parameter.
                // A static reference uses its target id, a variable reference uses its companion
                // type-id field, and an active link uses its target id with the key. A TypeId
                // parameter uses the TypeId provider; any other parameter uses the value type's
                // metadata id.
                if (p.IsStaticReference)
                    WriteLine($@"public {type} {p.ColName}Presentation => global::Ragtime.Presentation.Service.{method}(`{p.RefTo.TargetObject.Id}`, this.{p.Name});");
                else if (p.IsVarReference)
                    WriteLine($@"public {type} {p.ColName}Presentation => global::Ragtime.Presentation.Service.{method}(this.{p.TypeIdFieldName}, this.{p.Name});");
                else if (p.IsActiveLink)
                    WriteLine($@"public {type} {p.ColName}Presentation => global::Ragtime.Presentation.Service.{method}(`{p.LinkTo.TargetObject.Id}`, {p.LinkTo.Name}_GetKey());");
                else if (p.TypeId)
                    WriteLine($@"public {type} {p.ColName}Presentation => global::Ragtime.Presentation.Service.{method}(global::Ragtime.Metadata.PresentationProvider.TypeId, this.{p.Name});");
                else
                    WriteLine($@"public {type} {p.ColName}Presentation => global::Ragtime.Presentation.Service.{method}(`{p.ValueType.MetadataId}`, this.{p.Name});");
            }

            // A reference gets an object property named after the column. It is cached in a Ξ
            // field and kept in step with the stored reference value through CodeHelper.
            if (p.IsReference)
            {
                var type = p.RefTo.Type;
                var field = "Ξ" + p.ColName;
                using (WriteBlock($@"public {type} {p.ColName}", " {", "}"))
                {
                    WriteLine($@"get {{ return Ragtime.CodeHelper.GetCached({p.Name}, ref {field}); }}");
                    WriteLine($@"set {{ Ragtime.CodeHelper.SetCached(ref {field}, value, _ => {p.Name} = _); }}");
                }
                WriteLine($@"private {type} {field};");
            }
            else if (p.IsActiveLink)
            {
                var helper = p.LinkTo.TargetType.FullName + ".CodeHelper";
                var field = "Ξ" + p.LinkTo.Name;
                // Key fields of the link target are passed by ref, so key fields A and B give "ref
                // A, ref B". This lets the helper both read and assign them.
                var keys = Utils.Join(p.LinkTo.TargetObject.Key.GetFieldNames().Select(b => @"ref " + b), ", ");
                var type = p.LinkTo.Type;
                using (WriteBlock($@"public {type} {p.LinkTo.Name}", " {", "}"))
                {
                    WriteLine($@"get {{ return {helper}.GetCached(ref {field}, {keys}); }}");
                    WriteLine($@"set {{ {helper}.SetCached(ref {field}, value, {keys}); }}");
                }
                WriteLine($@"private {type} {field};");
            }

            // Every parameter gets this lookup by name, which the traced getter uses.
            WriteLine($@"public static global::Ragtime.Metadata.Parameter {p.Name}Metadata => Metadata.Get(`{p.Name}`);");
        }
    }
}
