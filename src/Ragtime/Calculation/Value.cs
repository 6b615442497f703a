using System;
using System.Diagnostics;

namespace Ragtime.Calculation
{
  /// <summary>
  /// Two values are equal only when both point to the very same record and property instances.
  /// </summary>
  [DebuggerDisplay("{PropertyName}")] // Debug information to aid with development and debugging
  public class Value : IEquatable<Value>
  {
    public readonly Record Record;
    public readonly Property Property;

    public string PropertyName => Property.Name;

    public Value(Record r, Property p)
    {
      Record = r;
      Property = p;
    }

    /// <summary>Check if two values are equal, in other words the same values</summary>
    public bool Equals(Value a, Value b) => ReferenceEquals(a.Record, b.Record) && ReferenceEquals(a.Property, b.Property);

    /// <summary>Check if this is the same values as a given one</summary>
    public bool Equals(Value that) => Equals(this, that);

    /// <summary>Hash code straight from the properties</summary>
    public override int GetHashCode() => Record.GetHashCode() ^ Property.GetHashCode();
  }
}
