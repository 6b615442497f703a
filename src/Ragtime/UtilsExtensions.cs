using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Ragtime;

/// <summary>
/// The extension forms of the helpers: value.Join(", "), bytes.MurmurGuid(), task.Forget(), ...
/// Utils holds the helpers called as Utils.X(...) or, under "using static Ragtime.Utils", by
/// their simple names (C# does not let extension methods be called that way, hence two classes);
/// the members here that Utils lacks are only ever called as extensions.
/// </summary>
public static class UtilsExtensions
  {
  #region Forms of Utils members

  public static string Join(this IEnumerable<string> values, string separator = ", ") => Utils.Join(values, separator);
  public static string OneOf(this IEnumerable<string> values) => Utils.OneOf(values);
  public static string IfAssigned(this string value, string ifAssigned, string ifNotAssigned = "") => Utils.IfAssigned(value, ifAssigned, ifNotAssigned);
  public static bool startswith(this string value, string prefix) => Utils.startswith(value, prefix);
  public static bool endswith(this string value, string suffix) => Utils.endswith(value, suffix);
  public static bool Eq(this string a, string b) => Utils.Eq(a, b);
  public static string DropLast(this string value, string suffix) => Utils.DropLast(value, suffix);
  public static string ToLowerCamelCase(this string value) => Utils.ToLowerCamelCase(value);
  public static int AsInt(this string value, int defaultValue) => Utils.AsInt(value, defaultValue);
  public static byte[] AsUtf8(this string value) => Utils.AsUtf8(value);
  public static string FromUtf8(this byte[] value, bool skipBom = false) => Utils.FromUtf8(value, skipBom);
  public static Guid MurmurGuid(this byte[] value) => Utils.MurmurGuid(value);
  public static string MurmurString(this byte[] value) => Utils.MurmurString(value);
  public static string NormalizeFileName(this string name, bool replaceSpaces = true) => Utils.NormalizeFileName(name, replaceSpaces);
  public static byte[] SaveToBytes(this XElement source) => Utils.SaveToBytes(source);
  public static Type Unnullify(this Type type) => Utils.Unnullify(type);
  public static bool IsAnonymous(this Type type) => Utils.IsAnonymous(type);
  public static void Forget(this Task task) => Utils.Forget(task);

  #endregion

  #region Cached

  public static T Cached<T>(this Cache<T> cache, Func<T> getValue) where T : class
    {
    var result = cache.Value;
    if(result == null)
      {
      result = getValue();
      cache.Value = result;
      }
    return result;
    }

  /// <summary>
  /// The owner only brings the call into extension form (this.Cached(...)); the value is held by
  /// the field or the cache.
  /// </summary>
  public static T Cached<T>(this object owner, ref T field, Func<T> getValue) where T : class
    => Utils.Cached(ref field, getValue);

  public static T Cached<T>(this object owner, Cache<T> cache, Func<T> getValue) where T : class
    => cache.Cached(getValue);

  #endregion

  #region Strings

  /// <summary>
  /// Case-insensitive Contains; a null string contains nothing.
  /// </summary>
  public static bool contains(this string value, string part)
    {
    return value != null && part != null && value.Contains(part, StringComparison.OrdinalIgnoreCase);
    }

  /// <summary>
  /// As DropLast, ignoring case: "SumFunction".droplast("function") gives "Sum".
  /// </summary>
  public static string droplast(this string value, string suffix)
    {
    if(value == null || string.IsNullOrEmpty(suffix) || !value.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
      return value;
    return value.Substring(0, value.Length - suffix.Length);
    }

  /// <summary>
  /// string.Format in the current culture: "Row {0}".F(3) gives "Row 3".
  /// </summary>
  public static string F(this string format, params object[] args)
    {
    return string.Format(format, args);
    }

  /// <summary>
  /// "true" or "false", as C#, JavaScript and JSON write it.
  /// </summary>
  public static string ToLower(this bool value)
    {
    return value ? "true" : "false";
    }

  #endregion

  #region Reflection

  public static TDelegate GetDelegate<TDelegate>(this Type type, string methodName, bool @static = true, params Type[] typeArgs) where TDelegate : class
    => StaticReflection.GetDelegate<TDelegate>(type, methodName, @static, typeArgs);

  public static T GetStaticValue<T>(this Type type, string memberName)
    => StaticReflection.GetStaticValue<T>(type, memberName);

  #endregion

  #region Collections

  /// <summary>
  /// Cuts the sequence into arrays of size items; the last one may be shorter. The source is read
  /// once, lazily.
  /// </summary>
  public static IEnumerable<List<T>> Batch<T>(this IEnumerable<T> source, int size)
    {
    if(size <= 0)
      throw new ArgumentOutOfRangeException(nameof(size));
    return source.Chunk(size).Select(a => a.ToList());
    }

  public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
    {
    foreach(var item in source)
      action(item);
    }

  /// <summary>
  /// The action gets the item and its index.
  /// </summary>
  public static void ForEach<T>(this IEnumerable<T> source, Action<T, int> action)
    {
    var i = 0;
    foreach(var item in source)
      action(item, i++);
    }

  /// <summary>
  /// True when the value equals one of the given ones: state.In(A, B).
  /// </summary>
  public static bool In<T>(this T value, params T[] values)
    {
    return values != null && values.Contains(value);
    }

  /// <summary>
  /// Cuts the sequence where newSegment(item, previous item, index of item) is true, for example
  /// where a key changes in a sorted sequence. The first item always starts a segment; an empty
  /// source gives no segments.
  /// </summary>
  public static IEnumerable<IEnumerable<T>> Segment<T>(this IEnumerable<T> source, Func<T, T, int, bool> newSegment)
    {
    List<T> segment = null;
    var previous = default(T);
    var index = 0;
    foreach(var item in source)
      {
      if(segment == null)
        segment = new List<T>();
      else if(newSegment(item, previous, index))
        {
        yield return segment;
        segment = new List<T>();
        }
      segment.Add(item);
      previous = item;
      index++;
      }
    if(segment != null)
      yield return segment;
    }

  /// <summary>
  /// The items into a SortedList by key; two items with one key throw.
  /// </summary>
  public static SortedList<K, V> ToSortedList<T, K, V>(this IEnumerable<T> source, Func<T, K> keySelector, Func<T, V> valueSelector)
    {
    var result = new SortedList<K, V>();
    foreach(var item in source)
      result.Add(keySelector(item), valueSelector(item));
    return result;
    }

  /// <summary>
  /// SQL ISNULL/COALESCE: the value, or replacement when the value is null. In linq2db queries it
  /// becomes COALESCE, so it also catches NULLs that outer joins bring into non-nullable columns.
  /// </summary>
  [LinqToDB.Sql.Function("COALESCE", PreferServerSide = true)]
  public static T IsNull<T>(this T value, T replacement)
    {
    return value == null ? replacement : value;
    }

  /// <summary>
  /// The value for key, or defaultValue when the dictionary has no such key.
  /// </summary>
  public static V TryGetValue<K, V>(this IReadOnlyDictionary<K, V> dictionary, K key, V defaultValue = default)
    {
    return key != null && dictionary.TryGetValue(key, out var result) ? result : defaultValue;
    }

  #endregion
  }
