using System;
using System.Diagnostics;

// ReSharper disable MemberHidesStaticFromOuterClass
// ReSharper disable UnusedMember.Global

namespace Ragtime
  {
  /// <summary>
  /// Ошибка приложения
  /// </summary>
  public static class Error
    {

    /// <summary>
    /// Выбросить ошибку, используется ради красоты
    /// </summary>
    public static void Throw(Exception e)
      {
      // throw e starts the stack trace here, replacing any trace the exception already carried.
      throw e;
      }

    /// <summary>
    /// Выбросить ошибку, используется ради красоты после return
    /// </summary>
    public static T Throw<T>(Exception e)
      {
      // The return type lets this stand after return; it never returns.
      throw e;
      }

    /// <summary>
    /// Выбросить ошибку с сообщением (удобно в выражениях)
    /// </summary>
    public static void Throw(string message)
      {
      // Throws a plain Exception with no error id, unlike OperationError.
      throw new Exception(message);
      }

    /// <summary>
    /// Выбросить ошибку с сообщением, если истина (удобно в выражениях)
    /// </summary>
    public static void ThrowIf(bool condition, string message)
      {
      if(condition)
        Throw(message);
      }
    }

  /// <summary>
  /// Наши ошибки - пользовательские, с кодами. Все наследуют `Exception`
  /// </summary>
  public class OperationError: Exception
    {
    public readonly string Text;
    public readonly string ErrorId;

    /// <summary>
    /// The base message carries the id, while Text keeps the message alone: ("3A7F105A10B1", "x")
    /// gives "3A7F105A10B1: x".
    /// </summary>
    public OperationError(string errorId, string message) : base(errorId + ": " + message)
      {
      ErrorId = errorId;
      Text    = message;
      }

    public static void Throw(string errorId, string message)
      {
      throw new OperationError(errorId, message);
      }

    public static void ThrowIf(bool condition, string errorId, string message)
      {
      if(condition)
        Throw(errorId, message);
      }

    public static void ThrowIfNot(bool condition, string errorId, string message)
      {
      ThrowIf(!condition, errorId, message);
      }

    /// <summary>
    /// The message delegate runs only when the condition holds.
    /// </summary>
    public static void ThrowIf(bool condition, string errorId, Func<string> message)
      {
      if(condition)
        Throw(errorId, message());
      }

    /// <summary>
    /// With a debugger attached this stops and then continues without throwing; otherwise it
    /// throws.
    /// </summary>
    public static void BreakIf(bool condition, string errorId, string message)
      {
      if(condition)
        {
        if(Debugger.IsAttached)
          Debugger.Break();
        else
          Throw(errorId, message);
        }
      }
    }
  }
