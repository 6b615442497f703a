/*
 * Plain mutable holder for one column's field name, column name, sizes, LinqToDB data type,
 * explicit default and nullability.
 */
using LinqToDB;

namespace Ragtime.Data
{
	internal class ColumnDeclaration : IColumnDeclaration
	{
		public string FieldName { get; set; }
		public string Name { get; set; }
		public int? Length { get; set; }
		public int? Scale { get; set; }
		public int? Precision { get; set; }
		public DataType DataType { get; set; }
		public string ExplicitDefault { get; set; }
		public bool Null { get; set; }
	}
}
