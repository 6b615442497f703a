/*
 * Emits numbering support for objects whose metadata has numerators, and nothing otherwise. Run
 * writes four parts in order inside one partial class block: a static numerator accessor per
 * field, a helper that releases registered numbers, an abstract context class for numerator
 * formats, and a static init that hooks the helpers into entity events. Each numerated field pairs
 * its visible number text with a {Name}_NumberRef guid that records the registration.
 */
using System;
using System.Linq;

using BaseField = Ragtime.Metadata.Field;
using Method = Ragtime.Dev.CodeInfo.Method;
using Parameter = Ragtime.Dev.CodeInfo.Parameter;

namespace Ragtime.Dev.RefObject  {
  class NumeratorBuilder : BackendBuilder<DevObject>{

    public NumeratorBuilder(CsBuilder<DevObject> owner) : base(owner) {
    }
    
    public override void Run() {
      if(!_.Metadata.HasNumerators)
        return;
      BlankLine();
      using(Region("Технология 'Нумератор'")) {
        using(WriteBlock($"partial class {_.Metadata.Name}", " {", "}")) {
          GetNumerator();
          UnregisterNumbers();
          NumeratorContext();
          Init();
        }
      }
    }

    private void GetNumerator() {
      // Extend wraps the numerator stored in the named field's metadata. The generated OnComplete
      // handler uses this accessor to build its Numerator.
      WriteLine($"public static Ragtime.Metadata.Numerator GetNumerator(string fieldName) => Ragtime.RefObject.Numerator.Extend(Metadata.Fields.Get(fieldName).Numerator);");
    }

    /// <summary>
    /// For each numerated field, the generated helper unregisters the number by its reference and
    /// then clears both the reference and the text. This leaves the entity holding no released
    /// number. The null check lets callers pass whatever getOld returns.
    /// </summary>
    private void UnregisterNumbers() {
      WriteLine($@"
        private static void UnregisterNumbers({_.Metadata.FullName} entity) {{
          if(entity != null) {{
            {LINES(_.Metadata.NumeratedFields, field => $@"
              new Ragtime.RefObject.Numerator({_.Metadata.FullName}.Metadata.Fields.Get(`{field.Name}`).Numerator).UnregisterNumber(entity.{field.Name}_NumberRef);
              entity.{field.Name}_NumberRef = Guid.Empty;
              entity.{field.Name} = null;
            ")}
          }}
        }}
      ");
    }

    private void NumeratorContext() {
      // Derived contexts must supply Format and Dimensions. The context holds the entity and
      // exposes its data read-only to them.
      using(WriteBlock($"public abstract class NumeratorContext : Ragtime.RefObject.INumeratorContext", " {", "}")) {
        WriteLine($@"
          private {_.Metadata.Name} _Data;
          public NumeratorContext({_.Metadata.Name} data) => _Data = data;
          public abstract string Format(int number);
          public abstract string Dimensions();
        ");
        // Every field gets a same-named protected property. A reference field also exposes its
        // ColName object, and an active link exposes its linked member.
        foreach(BaseField field in _.Metadata.Fields) {
          WriteLine($"protected {field.Type} {field.Name} => _Data.{field.Name};");
          if(field.IsReference) 
            WriteLine($"protected {field.RefTo.Type} {field.ColName} => _Data.{field.ColName};");
          else if(field.IsActiveLink)
            WriteLine($"protected {field.LinkTo.Type} {field.LinkTo.Name} => _Data.{field.LinkTo.Name};");
        }
        if(_.CodeInfo.Methods != null) {
          // Methods tagged "Numerator" in the object's code get protected forwarders with the same
          // signature. For example, Prefix(int year) returning string becomes "protected string
          // Prefix(int year) => _Data.Prefix(year);".
          foreach(Method method in _.CodeInfo.Methods.Where(b => b.Tag == "Numerator")) {
            string paramList = Utils.Join(method.Parameters.Select(b => b.Type + " " + b.Name), ", ");
            string callList = Utils.Join(method.Parameters.Select(b => b.Name ?? ""), ", ");
            WriteLine($"protected {method.ReturnType} {method.Name}({paramList}) => _Data.{method.Name}({callList});");
          }
        }
      }
    }

    /// <summary>
    /// Delete and kill release every numerated field's number; delete reads the old state through
    /// getOld. Every handler is registered under the "Numerator" tag.
    /// </summary>
    private void Init() {
      // Revive clears only the reference and MakeNew clears the reference and the number, so the
      // next complete registers a number again. OnComplete skips killed entities; a user-typed number is registered as is,
      // otherwise the next one is taken, and it runs only while the reference is empty, so a
      // number is assigned once.
      WriteLine($@"
        [global::Ragtime.Runtime.Init]
        public static void ΞNumeratorInitΞ() {{
          BeforeDelete.Add((@ref, getOld) => UnregisterNumbers(getOld()), ""Numerator"");
          BeforeKill.Add(e => UnregisterNumbers(e), ""Numerator"");
          BeforeRevive.Add(e => {{
            {LINES(_.Metadata.NumeratedFields, field => $"e.{field.Name}_NumberRef = Guid.Empty;")}
          }}, ""Numerator"");
          OnComplete.Add(e => {{
            if(e.Killed)
              return;
            {LINES(_.Metadata.NumeratedFields, field => $@"
              if(e.{field.Name}_NumberRef.IsNullOrEmpty()) {{
                var n = new Ragtime.RefObject.Numerator(GetNumerator(`{field.Name}`)).WithContext(Metadata, e);
                Ragtime.RefObject.NumeratorData number;
                if(e.{field.Name}.IsNotNullOrEmpty()) 
                  number = n.RegisterUserNumber(e.{field.Name});
                else
                  number = n.GetAndRegisterNumber();
                e.{field.Name}_NumberRef = number.Ref;
                e.{field.Name} = number.FullNumber;
              }}
            ")}
          }}, ""Numerator"");
          OnMakeNew.Add((e, sourceRef) => {{
            {LINES(_.Metadata.NumeratedFields, field => $"e.{field.Name}_NumberRef = Guid.Empty; e.{field.Name} = null;")}
          }}, ""Numerator"");
        }}
      ");
    }

  }

}
