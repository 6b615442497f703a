using System;

namespace Ragtime;

/// <summary>
/// Ошибка приложения. Если возникает в ходе запроса, выводится пользователю (показывается как рамка над формой)
/// </summary>
public class ApplicationError: Exception
  {
  /// <summary>
  /// The constructor leaves this unset.
  /// </summary>
  public string ErrorId;

  public ApplicationError(string message) : base(message)
    {
    }

  /// <summary>
  /// Детали ошибки, если есть
  /// </summary>
  public string Details { get; set; }

  /// <summary>
  /// Задать детали ошибки
  /// </summary>
  public ApplicationError SetDetails(string value)
    {
    Details = value;
    // Returns this so details can be chained before Throw.
    return this;
    }

  /// <summary>
  /// Выбросить ошибку; используется ради красоты
  /// </summary>
  public void Throw()
    {
    throw this;
    }

  /// <summary>
  /// Выбросить ошибку; используется ради красоты после return
  ///
  /// ... if(...) return zzz.SetDetails("...").Throw<Zzz>();
  /// </summary>
  public T Throw<T>()
    {
    // Declares a return type only so it can follow return in an expression; it never returns.
    throw this;
    }

  /// <summary>
  /// Выбросить ошибку с сообщением (удобно в выражениях)
  /// </summary>
  public static void Throw(string message)
    {
    throw new ApplicationError(message);
    }

  /// <summary>
  /// Выбросить ошибку с сообщением, если что
  /// </summary>
  public static void ThrowIf(bool condition, string message)
    {
    if(condition)
      Throw(message);
    }

  /// <summary>
  /// Выбросить ошибку с сообщением, если что (вычисляемое)
  /// </summary>
  public static void ThrowIf(bool condition, Func<string> message)
    {
    // The message delegate runs only when the condition holds, so costly text is built only for a
    // real error.
    if(condition)
      Throw(message());
    }
  }
