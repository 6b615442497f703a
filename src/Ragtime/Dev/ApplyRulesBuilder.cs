/*
 * Emits C# statements that normalize a record's stored fields before saving. For each field with
 * IsStored, it writes up to five guarded lines in a fixed order: null replacement, empty
 * replacement, trimming, date truncation and length truncation. The emitted lines run in that same
 * order. Target, Fields and Security must be set before Run, and Target is pasted as-is as the
 * expression prefix. When an enabled Security is given, a final line assigns the label thumbprint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ragtime.Data;
using Ragtime.Dev.Templating;
using Ragtime.Metadata;
using Ragtime.Security;

namespace Ragtime.Dev
{
  public class ApplyRulesBuilder : Template
  {
    public String Target;
    public IEnumerable<Field> Fields;
    public Ragtime.Metadata.Security Security;

    public ApplyRulesBuilder
    (
      Template owner)
      : base(owner)
    { }

    public override void Run()
    {
      foreach (var f in Fields.Where(b => b.IsStored))
      {
        var type = f.ValueType;
        var targetField = $"{Target}.{f.Name}";

        // Null replacement applies only to nullable value types. A Guid gets a fresh DbId.New()
        // rather than an empty value, and types other than string, byte array and Guid get default
        // of the field's declared type text.
        if (f.Rules.IfNull == FieldNoValueAction.Auto && f.ValueType.IsNullable)
        {
          if (type.IsString)
            WriteLine($"if({targetField} == null) {targetField} = System.String.Empty;");
          else if (type.IsByteArray)
            WriteLine($"if({targetField} == null) {targetField} = new byte[0];");
          else if (type.IsGuid)
            WriteLine($"if({targetField} == null) {targetField} = DbId.New();");
          else
            WriteLine($"if({targetField} == null) {targetField} = default({f.Type});");
        }

        // Types other than string, Guid, DateTime and DateTimeOffset get no empty rule, so Auto
        // emits nothing for them.
        if (f.Rules.IfEmpty == FieldNoValueAction.Auto)
        {
          if (type.IsString)
            WriteLine($"if({targetField}.IsNullOrEmpty()) {targetField} = \"?\";");
          else if (type.IsGuid)
            WriteLine($"if({targetField}.IsNullOrEmpty()) {targetField} = DbId.New();");
          else if (type.IsDateTime)
            WriteLine($"if({targetField}.IsNullOrEmpty()) {targetField} = System.DateTime.Now;");
          else if (type.IsDateTimeOffset)
            WriteLine($"if({targetField}.IsNullOrEmpty()) {targetField} = Ragtime.DateUtils.ClientNow;");
        }

        if (f.Rules.Trim && type.IsString)
          WriteLine($"if({targetField} != null) {targetField} = {targetField}.Trim();");

        if (f.Rules.Granularity != DateGranularity.Max && type.IsDateTime)
          WriteLine($"if({targetField}.IsNotNull()) {targetField} = {targetField}.Truncate(Ragtime.DateGranularity.{f.Rules.Granularity});");

        if (f.Rules.IfTooLong == FieldTooLongAction.Truncate && type.IsString)
        {
          // The length comes from the same column declaration used for the mapping. For example, a
          // length of 50 emits Substring(0, 50), while a null or Int32.MaxValue length means
          // unbounded and no line is written.
          var maxLen = new ColumnDeclarationBuilder(f, false).Build().Length;

          if (maxLen != null && maxLen != Int32.MaxValue)
            WriteLine($"if({targetField} != null && {targetField}.Length > {maxLen}) {targetField} = {targetField}.Substring(0, {maxLen});");

        }

      }

      // The label is computed after all the field rules above, so it sees the normalized values.
      if (Security is object && !Security.Disabled)
        WriteLine($"{Target}.LabelThumbprint = Guard.CreateLabel({Target});");
    }
  }
}
