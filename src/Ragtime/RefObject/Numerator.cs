/*
 * Issues, records and releases sequential numbers kept as NumeratorData rows, grouped by numerator
 * id and a Murmur hash of a dimensions string. A Numerator is set up fluently. The constructor
 * stores the metadata and the default parser. WithContext, or WithFormat and WithDimensions, must
 * then supply the format and dimensions delegates before any number method runs, because those
 * delegates are read directly. DoGetNumber either reuses the lowest free number or continues past
 * the highest one, inside a serializable transaction. The Register methods record numbers that
 * come from outside. Extend overlays database extension rows onto built-in metadata and caches the
 * result for an hour.
 */
#pragma warning disable 1591

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Ragtime.Data;
using MD = Ragtime.Metadata;

namespace Ragtime.RefObject {
  /// <summary>
  /// The number builder.
  /// </summary>
  public class Numerator {
    /// <summary>
    /// Yields the dimensions string; its hash separates independent number sequences, so equal
    /// strings share one sequence.
    /// </summary>
    private Func<string> _GetDimensions;
    /// <summary>
    /// Maps an integer to its full number text; DoGetNumber, RegisterNumber and DefaultParseNumber
    /// all depend on it.
    /// </summary>
    private Func<int, string> _FormatNumber;
    private Func<string, int?> _ParseNumber;
    private MD.Numerator _Metadata;

    /// <summary>
    /// Initializes a new instance of the <see cref="Ragtime.RefObject.Numerator"/> class.
    /// </summary>
    /// <param name="metadata">Metadata.</param>
    public Numerator(MD.Numerator metadata) {
      _Metadata = metadata;
      // DefaultParseNumber reads _FormatNumber only when it is called, so the format may be
      // supplied after construction.
      _ParseNumber = DefaultParseNumber;
    }

    /// <summary>
    /// Withs the dimensions.
    /// </summary>
    /// <returns>The dimensions.</returns>
    /// <param name="value">Value.</param>
    public Numerator WithDimensions(Func<string> value) {
      _GetDimensions = value;
      return this;
    }

    /// <summary>
    /// Withs the format.
    /// </summary>
    /// <returns>The format.</returns>
    /// <param name="value">Value.</param>
    public Numerator WithFormat(Func<int, string> value) {
      _FormatNumber = value;
      return this;
    }

    /// <summary>
    /// With the number parser.
    /// </summary>
    /// <returns>The number parser.</returns>
    /// <param name="value">Value.</param>
    public Numerator WithNumberParser(Func<string,int?> value) {
      _ParseNumber = value;
      return this;
    }

    /// <summary>
    /// Ensures that reference to the given number is valid.
    /// </summary>
    /// <param name="numberRef"></param>
    /// <param name="fullNumber"></param>
    /// <param name="errorCode"></param>
    public static void EnsureNumber(Guid numberRef, string fullNumber, string errorCode) {
      // Only a set reference is checked. The record must exist, be taken and carry exactly the
      // given full number; each failure throws an ApplicationError prefixed with errorCode.
      if(numberRef.IsNotNullOrEmpty()) {
        var rec = NumeratorData.TryGet(numberRef, false);
        ApplicationError.ThrowIf(rec == null, $"[{errorCode}] Номер не найден: {numberRef}");
        ApplicationError.ThrowIf(rec.IsFree, $"[{errorCode}] Номер свободен (а должен быть занят): " + fullNumber);
        ApplicationError.ThrowIf(rec.FullNumber != fullNumber, $"[{errorCode}] Номер должен быть " + rec.FullNumber + ", а на самом деле он " + fullNumber);
      }
    }

    /// <summary>
    /// Formats int.MaxValue as a probe to learn the fixed text around the number. For example, if
    /// the format yields "INV-2147483647/A", the prefix is "INV-" and the suffix is "/A", so
    /// "INV-42/A" parses to 42.
    /// </summary>
    private int? DefaultParseNumber(string fullNumber) {
      var probe = _FormatNumber(int.MaxValue);
      var parts = probe.Split(new string[] { int.MaxValue.ToString() }, StringSplitOptions.None);
      // The probe digits must appear exactly once and at least one affix must be non-empty.
      // Otherwise, such as when the format is the bare number, parsing falls through to a plain
      // integer parse.
      if(parts.Length == 2 && parts.Any(a => a != string.Empty)) {
        var pattern = string.Empty;
        if(parts[0] != string.Empty)
          pattern += Regex.Escape(parts[0]);
        pattern += @"(?<number>\d+)";
        if(parts[1] != string.Empty)
          pattern += Regex.Escape(parts[1]);
        pattern = "^" + pattern + "$";
        // If matching exceeds the 150 ms timeout, Regex throws RegexMatchTimeoutException instead
        // of returning a failed match.
        var match = Regex.Match(fullNumber, pattern, RegexOptions.None, TimeSpan.FromMilliseconds(150));
        if(match.Success) {
          var value = match.Groups["number"].Value;
          if(value != string.Empty) {
            // Digit runs too large for int fail here and drop to the whole-string parse below,
            // which then also fails for affixed input.
            if(int.TryParse(value, out int result))
              return result;
          }
        }
      }
      if(int.TryParse(fullNumber, out int result1))
        return result1;
      return null;
    }

    /// <summary>
    /// Withs the context.
    /// </summary>
    /// <returns>The context.</returns>
    /// <param name="refObjectMetadata">Reference object metadata.</param>
    /// <param name="refObject">Reference object.</param>
    public Numerator WithContext(MD.RefObject refObjectMetadata, object refObject) {
      // The context type is compiled once per cache key, meaning per reference type, format and
      // dimensions. Every later call only instantiates the cached type.
      var contextType = _NumeratorContextCache.GetOrAdd(
        GetContextCacheKey(refObjectMetadata, _Metadata),
        key => {
          // A random class name keeps generated types distinct across separately compiled
          // assemblies.
          var name = "_" + Guid.NewGuid().ToString("N");
          var code = $@"
          namespace Ragtime.RefObject.Numerator.Contexts {{
            using System;
            using System.Globalization;
            public class {name} : global::{refObjectMetadata.FullName}.NumeratorContext {{
              public {name}(global::{refObjectMetadata.FullName} data) : base(data) {{ }}
              private int GetYear(DateTime date) {{ return date.Year; }}
              private string GetShortYear(DateTime date) {{ return GetLastSymbols(date.Year.ToString(), 2); }}
              private int GetMonth(DateTime date) {{ return date.Month; }}
              private int GetDay(DateTime date) {{ return date.Day; }}
              private int GetWeekOfYear(DateTime date) {{ 
                return new CultureInfo(""ru-RU"").DateTimeFormat.Calendar.GetWeekOfYear(date, CalendarWeekRule.FirstDay, DayOfWeek.Monday);
              }}
              private string GetFirstSymbols(string value, int count) {{ 
                if(count > value.Length)
                  count = value.Length;
                return value.Substring(0, count);
              }}
              private string GetLastSymbols(string value, int count) {{ 
                if(count > value.Length)
                  count = value.Length;
                return value.Substring(value.Length - count);
              }}
              public override string Format(int number) {{
                return $""{_Metadata.Format}"";
              }}
              public override string Dimensions() {{
                return $""{_Metadata.Dimensions}"";
              }}
            }}
          }}";
          // The metadata Format and Dimensions templates are pasted inside interpolated strings.
          // Their placeholders can therefore use the helper methods above and members of the base
          // NumeratorContext.
          var compiler = new CSharpCompiler("Numerator");
          var assembly = compiler.SetCode(code).Compile(true);
          return assembly.GetType("Ragtime.RefObject.Numerator.Contexts." + name);
        });
      // The type is shared, but each instance wraps this particular refObject, so formatting
      // reflects that object's data.
      var context = System.Activator.CreateInstance(contextType, refObject) as INumeratorContext;
      // Replaces any delegates set earlier through WithFormat or WithDimensions.
      WithFormat(number => context.Format(number));
      WithDimensions(() => context.Dimensions());
      return this;
    }

    /// <summary>
    /// Removes context from cache
    /// </summary>
    public static void RemoveContextFromCache(MD.RefObject refObjectMetadata, MD.Numerator numeratorMetadata) {
      // The key is rebuilt from format and dimensions, so pass the same metadata that WithContext
      // used or nothing is removed.
      _NumeratorContextCache.TryRemove(GetContextCacheKey(refObjectMetadata, numeratorMetadata), out _);
    }

    /// <summary>
    /// Gets the number.
    /// </summary>
    /// <returns>The number.</returns>
    public NumeratorData GetNumber() {
      // Nothing is written, so repeated calls can return the same number until one is registered.
      return DoGetNumber(false);
    }

    /// <summary>
    /// Gets the and register number.
    /// </summary>
    /// <returns>The and register number.</returns>
    public NumeratorData GetAndRegisterNumber() {
      return DoGetNumber(true);
    }

    /// <summary>
    /// Registers the number.
    /// </summary>
    /// <param name="fullNumber">Full number.</param>
    /// <param name="getNewNumberIfExists">If set to <c>true</c> get new number if exists.</param>
    public NumeratorData RegisterNumber(string fullNumber, bool getNewNumberIfExists) {
      var dimensionsData = _GetDimensions();
      var dimensionsHash = new ByteArrayBuilder().Append(dimensionsData).Build().MurmurGuid();
      // A taken number is either rejected or replaced by a fresh sequential number; in the second
      // case fullNumber is ignored.
      if(Exists(dimensionsHash, fullNumber)) {
        if(!getNewNumberIfExists)
          throw new ApplicationError($"Номер {fullNumber} уже используется");
        else
          return DoGetNumber(true);
      }
      // The number must round-trip. For example, "INV-042" parses to 42 but formats as "INV-42",
      // so it is rejected.
      var number = _ParseNumber(fullNumber);
      if(!number.HasValue)
        throw new OperationError("90A28E88F1E8", "!number.HasValue");
      if(_FormatNumber(number.Value) != fullNumber)
        throw new OperationError("84A1E2556140", "_FormatFunc(number.Value) != fullNumber");
      var r = new NumeratorData {
        NumeratorId = _Metadata.Id,
        Number = number.Value,
        FullNumber = fullNumber,
        IsFree = false,
        IsUser = false,
        ParseFailed = false,
        DimensionsHash = dimensionsHash,
        DimensionsData = dimensionsData,
      };
      // Written without the serializable transaction that DoGetNumber uses.
      r.Write();
      return r;
    }

    /// <summary>
    /// Registers the user number.
    /// </summary>
    /// <param name="fullNumber">Full number.</param>
    public NumeratorData RegisterUserNumber(string fullNumber) {
      if(!_Metadata.AllowUserNums)
        throw new ApplicationError($"Пользовательские номера не допускаются");
      var dimensionsData = _GetDimensions();
      var dimensionsHash = new ByteArrayBuilder().Append(dimensionsData).Build().MurmurGuid();
      // With AllowDup, several taken rows may share one full number.
      if(!_Metadata.AllowDup && Exists(dimensionsHash, fullNumber))
        throw new ApplicationError($"Пользовательский номер {fullNumber} уже используется");
      // A freed row with the same full number is taken back rather than adding a second row.
      var result = NumeratorData.Records()
        .Where(_ => _.NumeratorId == _Metadata.Id && _.DimensionsHash == dimensionsHash && _.FullNumber == fullNumber && _.IsFree)
        .FirstOrDefault();
      if(result == null) {
        // Unparsable user numbers are stored as 0 with ParseFailed set. DoGetNumber's query
        // excludes them, so they never affect the maximum.
        var number = _ParseNumber(fullNumber);
        result = new NumeratorData {
          NumeratorId = _Metadata.Id,
          Number = number ?? 0,
          FullNumber = fullNumber,
          IsFree = false,
          IsUser = true,
          ParseFailed = !number.HasValue,
          DimensionsHash = dimensionsHash,
          DimensionsData = dimensionsData,
        };
      } else {
        result.IsFree = false;
        result.IsUser = true;
      }
      result.Write();
      return result;
    }

    /// <summary>
    /// Unregisters the number.
    /// </summary>
    /// <param name="ref">Reference.</param>
    public void UnregisterNumber(Guid @ref) {
      if(@ref != Guid.Empty) {
        using(var scope = Database.Current.EnterTransaction(IsolationLevel.Serializable)) {
          var rec = NumeratorData.Get(@ref, false);
          // User rows are deleted outright; generated rows are only marked free so that AllowReuse
          // can issue them again.
          if(rec.IsUser)
            rec.Delete();
          else {
            rec.IsFree = true;
            rec.Write();
          }
          scope.Commit();
        }
      }
    }

    /// <summary>
    /// Serializes cache filling in Extend so that only one thread queries extensions for a missing
    /// key.
    /// </summary>
    private static object _CacheLock = new object();

    /// <summary>
    /// Extends numerator specified by metadata from numerator DB extensions.
    /// </summary>
    /// <returns>The metadata.</returns>
    /// <param name="builtIn">Original metadata.</param>
    public static MD.Numerator Extend(MD.Numerator builtIn) {
      // Double-checked locking: a cache hit skips the lock, and the second lookup inside it
      // catches entries stored meanwhile.
      MD.Numerator result = null;
      var key = builtIn.Id.ToString();
      result = MemoryCache.Get<MD.Numerator>(key);
      if(result == null) {
        lock(_CacheLock) {
          result = MemoryCache.Get<MD.Numerator>(key);
          if(result == null) {
            result = builtIn;
            using(Database.UseMarsClone()) {
              var exts = NumeratorExtension.Records().Where(_ => _.NumeratorId == builtIn.Id).ToArray();
              // Each extension clones the previous result and overwrites every listed field, so
              // with several rows the last one read wins. With none, the built-in metadata itself
              // is cached.
              foreach(var ext in exts) {
                var builder = result.Clone(null);
                builder.InitialValue.Value = ext.InitialValue;
                builder.AllowReuse.Value = ext.AllowReuse;
                builder.AllowUserNums.Value = ext.AllowUserNums;
                builder.ContinueUserNum.Value = ext.ContinueUserNum;
                builder.AllowDup.Value = ext.AllowDup;
                builder.Dimensions.Value = ext.Dimensions;
                builder.Format.Value = ext.Format;
                result = builder.Build(null, null, 0);
              }
            }
            // Absolute expiry, so extension changes appear within an hour even without
            // ClearExtensionCache.
            MemoryCache.Set(key, e => {
              e.Value = result;
              e.AbsoluteExpiration = DateTimeOffset.Now.AddMinutes(60);
            });
          }
        }
      }
      return result;
    }

    /// <summary>
    /// Clears the extension cache.
    /// </summary>
    public static void ClearExtensionCache(Guid numeratorId) {
      // Uses the same key form as Extend, the numerator id as a string.
      MemoryCache.Remove(numeratorId.ToString());
    }

    private NumeratorData DoGetNumber(bool register) {
      var dimensionsData = _GetDimensions();
      var dimensionsHash = new ByteArrayBuilder().Append(dimensionsData).Build().MurmurGuid();
      // Rows whose user number failed to parse are excluded from both reuse and the maximum.
      var query = NumeratorData.Records()
        .Where(_ => _.NumeratorId == _Metadata.Id && _.DimensionsHash == dimensionsHash)
        .Where(_ => !_.ParseFailed);

      // Function used to ensure that the number is free
      Func<int, string> getFullNumber = number => {
        var fullNumber = _FormatNumber(number);
        while(Exists(dimensionsHash, fullNumber)) {
          number++;
          fullNumber = _FormatNumber(number);
        }
        return fullNumber;
      };
      NumeratorData numeratorData = null;
      // Keeps reading the free or highest number and writing the result in one serializable unit,
      // so concurrent callers do not receive the same number.
      using(var scope = Database.Current.EnterTransaction(IsolationLevel.Serializable)) { // Needed for AllowReuse and AllowDups
        if(_Metadata.AllowReuse) {
          // Lowest free number first; the existing row is updated in place instead of adding a new
          // one.
          var l = query.Where(_ => _.IsFree).OrderBy(_ => _.Number).Take(1).ToArray();
          if(l.Length > 0) {
            numeratorData = l[0];
            var number = numeratorData.Number;
            var fullNumber = getFullNumber(number);
            // Recovers the integer behind the chosen text. For example, with free row 5 and "5"
            // and "6" taken, getFullNumber returns the text for 7, and this loop advances 5 to 7.
            while(_FormatNumber(number) != fullNumber)
              number++;
            numeratorData.Number = number;
            numeratorData.FullNumber = fullNumber;
            numeratorData.IsFree = false;
          }
        }
        if(numeratorData == null) {
          var max = int.MinValue;
          if(max == int.MinValue) {
            // Example: generated numbers 1 to 3 and a user number 10 give 11 when ContinueUserNum
            // is set, and 4 when it is not.
            if(_Metadata.ContinueUserNum) {
              // Choose from all records including user-generated
              var l = query.OrderByDescending(_ => _.Number).Select(_ => _.Number).Take(1).ToArray();
              if(l.Length > 0)
                max = l[0] + 1;
            } else {
              // Choose from non-user-generated records
              var l = query.Where(_ => !_.IsUser).OrderByDescending(_ => _.Number).Select(_ => _.Number).Take(1).ToArray();
              if(l.Length > 0)
                max = l[0] + 1;
            }
          }
          // With no prior rows in this dimension, numbering starts at InitialValue.
          if(max == int.MinValue)
            max = _Metadata.InitialValue;
          var number = max;
          var fullNumber = getFullNumber(number);
          while(_FormatNumber(number) != fullNumber)
            number++;
          numeratorData = new NumeratorData {
            NumeratorId = _Metadata.Id,
            Number = number,
            DimensionsHash = dimensionsHash,
            DimensionsData = dimensionsData,
            FullNumber = fullNumber,
            IsFree = false,
            IsUser = false,
            ParseFailed = false
          };
        }
        // Without register the transaction commits nothing, and the returned row is unsaved.
        if(register)
          numeratorData.Write();
        scope.Commit();
      }
      return numeratorData;
    }

    /// <summary>
    /// Only taken rows count, so freed numbers can be issued again.
    /// </summary>
    private bool Exists(Guid dimensionsHash, string fullNumber) {
      return NumeratorData.Records().Any(_ => _.NumeratorId == _Metadata.Id && _.DimensionsHash == dimensionsHash && _.FullNumber == fullNumber && !_.IsFree);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static string GetContextCacheKey(MD.RefObject refObjectMetadata, MD.Numerator numeratorMetadata) {
      // Changing format or dimensions yields a new key and a newly compiled type; the old entry
      // stays until removed.
      return refObjectMetadata.FullName + "_" + numeratorMetadata.Format + "_" + numeratorMetadata.Dimensions;
    }

    /// <summary>
    /// Static and shared by every Numerator. Under contention, GetOrAdd may run the factory more
    /// than once, compiling extra types of which only one is kept.
    /// </summary>
    private static ConcurrentDictionary<string, Type> _NumeratorContextCache = new ConcurrentDictionary<string, Type>();
  }
}
