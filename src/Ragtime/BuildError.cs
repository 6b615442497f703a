using System;

namespace Ragtime
{
  /// <summary>
  /// Сообщение об ошибке времени сборки или тестов
  /// </summary>
  public class BuildError: Exception
    {

    /// <summary>
    /// Файл и номера строк
    /// </summary>
    public string Origin = "?";

    /// <summary>
    /// Подкатегория ошибки (например, тип ошибки в компиляторе)
    /// </summary>
    public string Subcategory;

    /// <summary>
    /// Категория
    /// </summary>
    public string Category = "Error";

    /// <summary>
    /// Код
    /// </summary>
    public string Code;

    /// <summary>
    /// Текст
    /// </summary>
    public string Text = "Произошла неожиданная ошибка";

    /// <summary>
    /// Детали (стек и прочее)
    /// </summary>
    public string Details;

    public BuildError()
      {
      }

    public BuildError(string errorText)
      {
      Text = errorText;
      }

    public BuildError(Exception e)
      {
      // Unwraps a reflection call so Text and Details describe the exception from the invoked
      // method.
      if(e is System.Reflection.TargetInvocationException tie)
        e = tie.InnerException;

      Subcategory = "Неожиданная ошибка";
      Text = e.Message;
      Details = e.ToString();
      }

    /// <summary>
    /// "?" is the default, so it counts as no origin.
    /// </summary>
    public bool HasOrigin => !string.IsNullOrEmpty(Origin) && Origin != "?";

    public override string ToString()
      {
      // Join keeps separators for null parts: with Subcategory and Code null this gives "?:  Error
      // : text".
      return Origin + ": " + string.Join(" ", Subcategory, Category, Code) + ": " + Text;
      }
    }
  }
