/*
 * Describes one database column for the data layer: its field and column names, optional size,
 * scale and precision, LinqToDB data type, explicit default text and nullability.
 */
using System.Collections.Immutable;
using LinqToDB;

using Ragtime.Metadata;

namespace Ragtime.Data
{
  public interface IColumnDeclaration
  {
    string FieldName { get; }
    string Name { get; }
    int? Length { get; }
    int? Scale { get; }
    int? Precision { get; }
    DataType DataType { get; }
    string ExplicitDefault { get; }
    bool Null { get; }
  }
}
