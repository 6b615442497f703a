/*
 * Writes a LinqToDB association property that finds a related record by matching ThisKey columns
 * to OtherKey columns pairwise, caching it in a private field named with a Ξ prefix. The getter
 * reloads when nothing is cached or the cached record's keys no longer match, and substitutes a
 * new empty instance when the query finds none. The setter stores the record and copies its keys
 * into this record's key columns.
 */
namespace Ragtime.Dev.CompositeRef {
  using System;
  using System.Linq;
  using static System.FormattableString;

  public class BackendBuilder<T>: Ragtime.Dev.BackendBuilder<T> where T: DevObject {

    public BackendBuilder(CsBuilder<T> owner): base(owner) {}

    public string Name;

    public string TypeName;

    public string[] ThisKey;
    
    public string[] OtherKey;

    public string Summary;

    public bool CanBeNull;
    
    public override void Run() {
      // Keys are paired by position, so both arrays must be the same length.
      OperationError.ThrowIf(ThisKey.Length != OtherKey.Length, "07DA652A2396", "ThisKey.Length != OtherKey.Length");
      var fieldName = Name;
      var valueFieldName = "Ξ" + fieldName;
      XmlDoc(Summary);
      WriteLine($"[global::LinqToDB.Mapping.Association(ThisKey=`{Utils.Join(ThisKey, ",")}`, OtherKey=`{Utils.Join(OtherKey, ",")}`, CanBeNull=`{CanBeNull}`)]");
      using(WriteBlock($"public {TypeName} {fieldName}", " {", "}")) {
        using(WriteBlock("get", " {", "}")) {
          using(WriteBlock($"if({valueFieldName} == null || !({KeysEqual(valueFieldName)}))", " {", "}")) {
            WriteLine($"{valueFieldName} = {TypeName}.Table().Where(_ => {KeysEqual("_")}).FirstOrDefault();");
            WriteLine($"if({valueFieldName} == null) {valueFieldName} = new {TypeName}();");
          }
          WriteLine($"return {valueFieldName};");
        }
        using(WriteBlock("set", " {", "}")) {
          // A null assignment becomes a new object carrying the current keys, so this record's
          // keys stay as they are.
          WriteLine($"if(value == null) value = new {TypeName} {{ {KeysAssign()} }};");
          WriteLine($"{valueFieldName} = value;");
          WriteLine($"{Utils.Join(ThisKey.Select((b,i) => b+" = value."+OtherKey[i]), "; ")};");
        }
      }
      WriteLine($"private {TypeName} {valueFieldName};");
    }

    /// <summary>
    /// With ThisKey {A,B} and OtherKey {X,Y}, KeysEqual("_") gives A == _.X &amp;&amp; B == _.Y.
    /// </summary>
    string KeysEqual(string var) => Utils.Join(ThisKey.Select((b,i) => b+" == "+var+"."+OtherKey[i]), " && ");
    
    /// <summary>
    /// For the same keys this yields X = A, Y = B, used in the object initializer.
    /// </summary>
    string KeysAssign() => Utils.Join(ThisKey.Select((b,i) => OtherKey[i]+" = "+b), ", ");

  }

}
