/*
 * Gives each NullOrEmpty test as an extension method on string, Guid, nullable Guid, any struct,
 * its nullable, any sequence and object. Each one forwards its argument unchanged to the static
 * overload of the same shape, so the two forms always agree.
 */
using System;
using System.Collections.Generic;

namespace Ragtime;

/// <summary>
/// The extension forms of the NullOrEmpty tests: value.IsNullOrEmpty(), text.IsNotNullOrWhiteSpace().
/// </summary>
public static class NullOrEmptyExtensions
  {
  public static bool IsNullOrEmpty(this string value) => NullOrEmpty.IsNullOrEmpty(value);
  public static bool IsNotNullOrEmpty(this string value) => NullOrEmpty.IsNotNullOrEmpty(value);
  public static bool IsNullOrWhiteSpace(this string value) => NullOrEmpty.IsNullOrWhiteSpace(value);
  public static bool IsNotNullOrWhiteSpace(this string value) => NullOrEmpty.IsNotNullOrWhiteSpace(value);
  /// <summary>
  /// The Guid overloads are more specific than the generic struct and object ones, so a Guid value
  /// picks them in overload resolution.
  /// </summary>
  public static bool IsNullOrEmpty(this Guid value) => NullOrEmpty.IsNullOrEmpty(value);
  public static bool IsNotNullOrEmpty(this Guid value) => NullOrEmpty.IsNotNullOrEmpty(value);
  public static bool IsNullOrEmpty(this Guid? value) => NullOrEmpty.IsNullOrEmpty(value);
  public static bool IsNotNullOrEmpty(this Guid? value) => NullOrEmpty.IsNotNullOrEmpty(value);
  public static bool IsNullOrEmpty<T>(this T value) where T : struct => NullOrEmpty.IsNullOrEmpty(value);
  public static bool IsNotNullOrEmpty<T>(this T value) where T : struct => NullOrEmpty.IsNotNullOrEmpty(value);
  public static bool IsNullOrEmpty<T>(this T? value) where T : struct => NullOrEmpty.IsNullOrEmpty(value);
  public static bool IsNotNullOrEmpty<T>(this T? value) where T : struct => NullOrEmpty.IsNotNullOrEmpty(value);
  public static bool IsNullOrEmpty<T>(this IEnumerable<T> value) => NullOrEmpty.IsNullOrEmpty(value);
  public static bool IsNotNullOrEmpty<T>(this IEnumerable<T> value) => NullOrEmpty.IsNotNullOrEmpty(value);
  /// <summary>
  /// Because this overload extends object, calling it on a null reference of a class type still
  /// runs it and returns true instead of throwing.
  /// </summary>
  public static bool IsNullOrEmpty(this object value) => NullOrEmpty.IsNullOrEmpty(value);
  public static bool IsNotNullOrEmpty(this object value) => NullOrEmpty.IsNotNullOrEmpty(value);
  public static bool IsNotNull<T>(this T? value) where T : struct => NullOrEmpty.IsNotNull(value);
  public static bool IsNotNull(this object value) => NullOrEmpty.IsNotNull(value);
  }
