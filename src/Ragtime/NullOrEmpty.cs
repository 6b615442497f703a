using System;
using System.Collections;
using System.Collections.Generic;

namespace Ragtime;

/// <summary>
/// "Not specified" tests (plain statics: NullOrEmpty.IsNullOrEmpty(x), or IsNullOrEmpty(x) under
/// "using static Ragtime.NullOrEmpty"; NullOrEmptyExtensions gives the x.IsNullOrEmpty() forms) for every kind of field value. A string is empty when null or "", a
/// value type when it equals its default (Guid.Empty, DateTime.MinValue, 0, false), a nullable
/// when it has no value or holds the default, a collection when null or without items.
/// </summary>
public static class NullOrEmpty
  {
  public static bool IsNullOrEmpty(string value) => string.IsNullOrEmpty(value);
  public static bool IsNotNullOrEmpty(string value) => !string.IsNullOrEmpty(value);

  public static bool IsNullOrWhiteSpace(string value) => string.IsNullOrWhiteSpace(value);
  public static bool IsNotNullOrWhiteSpace(string value) => !string.IsNullOrWhiteSpace(value);

  public static bool IsNullOrEmpty(Guid value) => value == Guid.Empty;
  public static bool IsNotNullOrEmpty(Guid value) => value != Guid.Empty;

  public static bool IsNullOrEmpty(Guid? value) => !value.HasValue || value.Value == Guid.Empty;
  public static bool IsNotNullOrEmpty(Guid? value) => value.HasValue && value.Value != Guid.Empty;

  public static bool IsNullOrEmpty<T>(T value) where T : struct
    => EqualityComparer<T>.Default.Equals(value, default);
  public static bool IsNotNullOrEmpty<T>(T value) where T : struct
    => !IsNullOrEmpty(value);

  public static bool IsNullOrEmpty<T>(T? value) where T : struct
    => !value.HasValue || IsNullOrEmpty(value.Value);
  public static bool IsNotNullOrEmpty<T>(T? value) where T : struct
    => !IsNullOrEmpty(value);

  public static bool IsNullOrEmpty<T>(IEnumerable<T> value)
    {
    if(value == null)
      return true;
    if(value is ICollection<T> collection)
      return collection.Count == 0;
    if(value is IReadOnlyCollection<T> readOnly)
      return readOnly.Count == 0;
    using(var e = value.GetEnumerator())
      return !e.MoveNext();
    }
  public static bool IsNotNullOrEmpty<T>(IEnumerable<T> value) => !IsNullOrEmpty(value);

  /// <summary>
  /// Any other reference: empty when null; a string or a boxed value inside is tested by its own
  /// rule.
  /// </summary>
  public static bool IsNullOrEmpty(object value)
    {
    switch(value)
      {
      case null:
        return true;
      case string s:
        return s.Length == 0;
      case Guid g:
        return g == Guid.Empty;
      case ICollection c:
        return c.Count == 0;
      }
    var type = value.GetType();
    return type.IsValueType && value.Equals(System.Activator.CreateInstance(type));
    }
  public static bool IsNotNullOrEmpty(object value) => !IsNullOrEmpty(value);

  /// <summary>
  /// As IsNullOrEmpty, for nullable values given as "is the reference to something missing".
  /// </summary>
  public static bool IsEmpty(Guid value) => value == Guid.Empty;
  public static bool IsEmpty(Guid? value) => IsNullOrEmpty(value);

  public static bool IsNotNull<T>(T? value) where T : struct => value.HasValue;
  public static bool IsNotNull(object value) => value != null;
  }
