using System;
using System.Collections.Generic;
using System.Linq;
using Ragtime.Data;
using Ragtime.Dev.Templating;
using Ragtime.Metadata;

namespace Ragtime.Dev
{
  /// <summary>
  /// Emits the last checks of the object named by Target right before it is written: the field
  /// rules that say Error (no null, no empty value, no string longer than its column) hold
  /// whatever the rule set allowed. Location is the text of an interpolated string naming the
  /// object in the messages.
  /// </summary>
  public class PreStoreBuilder : Template
  {
    public String Target;
    public IEnumerable<Field> Fields;
    public String Location;

    public PreStoreBuilder
    (
      Template owner)
      : base(owner)
    { }

    public override void Run()
    {
      var location = Location ?? "Запись";
      // Only stored fields reach the database.
      foreach (var f in Fields.Where(b => b.IsStored))
      {
        var targetField = $"{Target}.{f.Name}";
        var caption = ValidateHelper.Text(f.Ui.Caption ?? f.Name);

        string condition = null;
        if (f.Rules.IfEmpty == FieldNoValueAction.Error)
          condition = ValidateHelper.IsEmpty(f, targetField);
        else if (f.Rules.IfNull == FieldNoValueAction.Error)
          condition = ValidateHelper.IsNull(f, targetField);
        if (condition != null)
          WriteLine($"global::Ragtime.ApplicationError.ThrowIf({condition}, $\"{location}: не заполнено поле «{caption}»\");");

        if (f.ValueType.IsString && f.Rules.IfTooLong == FieldTooLongAction.Error)
        {
          var maxLen = new ColumnDeclarationBuilder(f, false).Build().Length;
          if (maxLen != null && maxLen != Int32.MaxValue)
            WriteLine($"global::Ragtime.ApplicationError.ThrowIf({targetField} != null && {targetField}.Length > {maxLen}, $\"{location}: значение поля «{caption}» длиннее {maxLen} символов\");");
        }
      }
    }
  }
}
