using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;

namespace Ragtime;

/// <summary>
/// Small helpers used all over the platform: lazy caching of fields, string joins and tests,
/// UTF-8 conversion, Murmur hashes, reflection shortcuts. The file helpers are in Utils.File.cs.
/// </summary>
public static partial class Utils
  {
  #region Cached

  /// <summary>
  /// Returns the field, computing and storing it on first use. Without a lock two threads may both
  /// compute the value; the last one stored wins, which is harmless for pure getters.
  /// </summary>
  public static T Cached<T>(ref T field, Func<T> getValue) where T : class
    {
    return field ?? (field = getValue());
    }

  public static T Cached<T>(ref T? field, Func<T> getValue) where T : struct
    {
    if(!field.HasValue)
      field = getValue();
    return field.Value;
    }

  /// <summary>
  /// As Cached, but the value is computed once only: the computation runs under the lock.
  /// </summary>
  public static T Cached<T>(ref T field, object @lock, Func<T> getValue) where T : class
    {
    var result = System.Threading.Volatile.Read(ref field);
    if(result != null)
      return result;
    lock(@lock)
      {
      if(field == null)
        System.Threading.Volatile.Write(ref field, getValue());
      return field;
      }
    }

  #endregion

  #region Strings

  /// <summary>
  /// Joins the values; null values count as empty strings. With no separator given, ", " is used.
  /// </summary>
  public static string Join(IEnumerable<string> values, string separator = ", ")
    {
    return values == null ? "" : string.Join(separator, values);
    }

  /// <summary>
  /// The first value that is neither null nor empty, or null when there is none.
  /// </summary>
  public static string OneOf(params string[] values)
    {
    if(values == null)
      return null;
    foreach(var value in values)
      if(!string.IsNullOrEmpty(value))
        return value;
    return null;
    }

  public static string OneOf(IEnumerable<string> values)
    {
    return values == null ? null : OneOf(values.ToArray());
    }

  /// <summary>
  /// ifAssigned when the value is neither null nor empty, else ifNotAssigned.
  /// </summary>
  public static string IfAssigned(string value, string ifAssigned, string ifNotAssigned = "")
    {
    return string.IsNullOrEmpty(value) ? ifNotAssigned : ifAssigned;
    }

  public static bool IsNullOrEmpty(string value) => NullOrEmpty.IsNullOrEmpty(value);
  public static bool IsNotNullOrEmpty(string value) => NullOrEmpty.IsNotNullOrEmpty(value);
  public static bool IsNullOrEmpty<T>(T value) where T : struct => NullOrEmpty.IsNullOrEmpty(value);
  public static bool IsNotNullOrEmpty<T>(T value) where T : struct => NullOrEmpty.IsNotNullOrEmpty(value);
  public static bool IsNullOrEmpty<T>(T? value) where T : struct => NullOrEmpty.IsNullOrEmpty(value);
  public static bool IsNotNullOrEmpty<T>(T? value) where T : struct => NullOrEmpty.IsNotNullOrEmpty(value);

  /// <summary>
  /// Case-insensitive ordinal comparisons; a null string starts with, ends with or equals nothing
  /// but null.
  /// </summary>
  public static bool startswith(string value, string prefix)
    {
    if(value == null || prefix == null)
      return value == null && prefix == null;
    return value.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
    }

  public static bool endswith(string value, string suffix)
    {
    if(value == null || suffix == null)
      return value == null && suffix == null;
    return value.EndsWith(suffix, StringComparison.OrdinalIgnoreCase);
    }

  public static bool Eq(string a, string b)
    {
    return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
    }

  /// <summary>
  /// The value without the suffix when it ends with it (compared ordinally), else the value as is:
  /// "MatRef".DropLast("Ref") gives "Mat".
  /// </summary>
  public static string DropLast(string value, string suffix)
    {
    if(value == null || string.IsNullOrEmpty(suffix) || !value.EndsWith(suffix, StringComparison.Ordinal))
      return value;
    return value.Substring(0, value.Length - suffix.Length);
    }

  /// <summary>
  /// "FieldName" becomes "fieldName"; a leading run of capitals is lowered up to the last one that
  /// starts a word, so "IDValue" becomes "idValue" and "ID" becomes "id".
  /// </summary>
  public static string ToLowerCamelCase(string value)
    {
    if(string.IsNullOrEmpty(value) || !char.IsUpper(value[0]))
      return value;
    var chars = value.ToCharArray();
    for(var i = 0; i < chars.Length && char.IsUpper(chars[i]); i++)
      {
      // The last capital of a run stays when a lower-case letter follows: it begins the next word.
      if(i > 0 && i + 1 < chars.Length && char.IsLower(chars[i + 1]))
        break;
      chars[i] = char.ToLowerInvariant(chars[i]);
      }
    return new string(chars);
    }

  /// <summary>
  /// The integer written in value, or defaultValue when it is null or not an integer.
  /// </summary>
  public static int AsInt(string value, int defaultValue)
    {
    return int.TryParse(value?.Trim(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var result) ? result : defaultValue;
    }

  #endregion

  #region UTF-8

  public static byte[] AsUtf8(string value)
    {
    return value == null ? null : Encoding.UTF8.GetBytes(value);
    }

  /// <summary>
  /// Decodes UTF-8 bytes. With skipBom a leading byte-order mark (EF BB BF), as files often carry,
  /// is left out of the text.
  /// </summary>
  public static string FromUtf8(byte[] value, bool skipBom = false)
    {
    if(value == null)
      return null;
    if(skipBom && value.Length >= 3 && value[0] == 0xEF && value[1] == 0xBB && value[2] == 0xBF)
      return Encoding.UTF8.GetString(value, 3, value.Length - 3);
    return Encoding.UTF8.GetString(value);
    }

  #endregion

  #region Murmur

  /// <summary>
  /// MurmurHash3 x64-128 (seed 0) of the bytes as a Guid.
  /// </summary>
  public static Guid MurmurGuid(byte[] value)
    {
    using(var hash = new Murmur3())
      return new Guid(hash.ComputeHash(value ?? Array.Empty<byte>()));
    }

  /// <summary>
  /// MurmurHash3 x64-128 (seed 0) of the bytes as 32 upper-case hex digits, usable in names.
  /// </summary>
  public static string MurmurString(byte[] value)
    {
    using(var hash = new Murmur3())
      return ByteArrayFormatter.Run(hash.ComputeHash(value));
    }

  #endregion

  #region Types

  /// <summary>
  /// default(type): a zeroed instance for value types, null for reference types.
  /// </summary>
  public static object Default(Type type)
    {
    return type != null && type.IsValueType && Nullable.GetUnderlyingType(type) == null
      ? System.Activator.CreateInstance(type)
      : null;
    }

  /// <summary>
  /// int? gives int; any other type is returned as is.
  /// </summary>
  public static Type Unnullify(Type type)
    {
    return type == null ? null : Nullable.GetUnderlyingType(type) ?? type;
    }

  /// <summary>
  /// True for types the compiler made up without a source name: anonymous types, closures,
  /// iterator and async state machines (their names hold '&lt;').
  /// </summary>
  public static bool IsAnonymous(Type type)
    {
    return type.Name.Contains('<')
      || (type.IsDefined(typeof(CompilerGeneratedAttribute), false) && type.Name.Contains("AnonymousType"));
    }

  #endregion

  #region Collections and tasks

  /// <summary>
  /// Lets the task run on without waiting for it. A failure is observed (so it is not rethrown as
  /// an unobserved exception), written to standard error and, when tracing runs, to the trace as
  /// an Exception record.
  /// </summary>
  public static void Forget(Task task)
    {
    if(task == null)
      return;
    task.ContinueWith(t =>
      {
      var exception = t.Exception;
      var cause = exception?.GetBaseException() ?? exception;
      Console.Error.WriteLine("Forgotten task failed: " + exception);
      if(cause != null && Ragtime.Trace.Service.CanAdd)
        Ragtime.Trace.Service.Add(new Ragtime.Trace.Record
          {
          Id = LiteDB.ObjectId.NewObjectId(),
          Time = DateTime.UtcNow,
          Type = Ragtime.Trace.RecordType.Exception,
          ProcessId = Environment.ProcessId,
          ClassName = typeof(Utils).FullName,
          MethodName = nameof(Forget),
          Text = cause.Message.Length > 200 ? cause.Message.Substring(0, 200) : cause.Message,
          LongText = exception.ToString(),
          Code = (cause as OperationError)?.ErrorId,
          });
      }, TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
    }

  /// <summary>
  /// A uniformly distributed number in [min, max).
  /// </summary>
  public static double Random(double min, double max)
    {
    return min + System.Random.Shared.NextDouble() * (max - min);
    }

  #endregion
  }
