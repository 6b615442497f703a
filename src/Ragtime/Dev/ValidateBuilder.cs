using System;
using System.Collections.Generic;
using System.Linq;
using Ragtime.Data;
using Ragtime.Dev.Templating;
using Ragtime.Metadata;

namespace Ragtime.Dev
{
  /// <summary>
  /// Emits the checks of the object named by Target before it is saved: every field the rule set
  /// (the expression RuleSet) marks required must have a value, and with ValidateSize strings must
  /// fit their columns. Without a rule set the field's own rules decide what is required.
  /// Location is the text of an interpolated string naming the object in the messages.
  /// </summary>
  public class ValidateBuilder : Template
  {
    public String Target;
    public IEnumerable<Field> Fields;
    public String RuleSet;
    public String Location;
    public bool ValidateSize;

    public ValidateBuilder
    (
      Template owner)
      : base(owner)
    { }

    public override void Run()
    {
      var location = Location ?? "Запись";
      foreach (var f in Fields.Where(b => !b.Internal))
      {
        var targetField = $"{Target}.{f.Name}";
        var caption = ValidateHelper.Text(f.Ui.Caption ?? f.Name);

        // Nested rule sets and tables have no Required flag of their own.
        if (!f.ValueType.IsTableLike && !f.ValueType.IsCollection || f.ValueType.IsByteArray)
        {
          string required = null;
          if (RuleSet != null)
            required = $"{RuleSet}.{f.ColName}.Required == true";
          else if (f.IsRequired)
            required = "true";
          if (required != null)
            WriteLine($"global::Ragtime.ApplicationError.ThrowIf({required} && {ValidateHelper.IsEmpty(f, targetField)}, $\"{location}: не заполнено поле «{caption}»\");");
        }

        if (ValidateSize && f.IsStored && f.ValueType.IsString && f.Rules.IfTooLong == FieldTooLongAction.Error)
        {
          var maxLen = new ColumnDeclarationBuilder(f, false).Build().Length;
          if (maxLen != null && maxLen != Int32.MaxValue)
            WriteLine($"global::Ragtime.ApplicationError.ThrowIf({targetField} != null && {targetField}.Length > {maxLen}, $\"{location}: значение поля «{caption}» длиннее {maxLen} символов\");");
        }
      }
    }
  }

  /// <summary>Pieces of generated checks shared by ValidateBuilder and PreStoreBuilder.</summary>
  static class ValidateHelper
  {
    /// <summary>Text put inside a generated interpolated string literal.</summary>
    public static string Text(string value) => value
      .Replace("\\", "\\\\").Replace("\"", "\\\"")
      .Replace("{", "{{").Replace("}", "}}")
      .Replace("\r", "").Replace("\n", " ");

    /// <summary>Condition true when the value is null.</summary>
    public static string IsNull(Field f, string value)
      => f.ValueType.IsNullable ? $"{value} == null" : null;

    /// <summary>
    /// Condition true when the value is null or empty: an empty string, collection or Guid, or
    /// the default of any other type.
    /// </summary>
    public static string IsEmpty(Field f, string value)
    {
      var type = f.ValueType;
      if (type.IsString)
        return $"string.IsNullOrEmpty({value})";
      if (type.IsGuid)
        return type.IsNullable
          ? $"({value} == null || {value} == global::System.Guid.Empty)"
          : $"{value} == global::System.Guid.Empty";
      if (type.IsByteArray || type.IsArray)
        return $"({value} == null || {value}.Length == 0)";
      if (type.IsCollection)
        return $"({value} == null || !global::System.Linq.Enumerable.Any({value}))";
      if (type.IsNullable && type.IsValueOrNullableValue)
        return $"{value} == null";
      return $"global::System.Collections.Generic.EqualityComparer<{f.Type}>.Default.Equals({value}, default({f.Type}))";
    }
  }
}
