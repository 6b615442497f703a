/*
 * Marks a property or field with its database column settings and exposes them through
 * IColumnDeclaration. The public int properties read 0 when never assigned, while the explicit
 * interface members return the raw nullable value.
 */
using System;
using System.Collections.Generic;

using LinqToDB;

namespace Ragtime.Data
{
	/// <summary>
	/// Nullable backing fields let the interface distinguish "not set" from an explicit 0, while
	/// attribute syntax still sees plain ints.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
	public class ColumnDeclarationAttribute : Attribute, IColumnDeclaration
	{
		#region Extended

		int? _Length;
		int? _Precision;
		int? _Scale;

		#endregion
		public ColumnDeclarationAttribute() { }
		/// <summary>
		/// Length, Precision and Scale stay unset here, so the interface reports them as null.
		/// </summary>
		public ColumnDeclarationAttribute(string fieldName, string name, DataType dataType) { FieldName = fieldName; Name = name; DataType = dataType; }
		public string FieldName { get; set; }
		public string Name { get; set; }
		public DataType DataType { get; set; }
		public int Length { get => _Length.GetValueOrDefault(); set => _Length = value; }
		/// <summary>
		/// For example, after Length = 0 this returns 0, but with no assignment it returns null.
		/// </summary>
		int? IColumnDeclaration.Length => _Length;
		public int Precision { get => _Precision.GetValueOrDefault(); set => _Precision = value; }
		int? IColumnDeclaration.Precision => _Precision;
		public int Scale { get => _Scale.GetValueOrDefault(); set => _Scale = value; }
		int? IColumnDeclaration.Scale => _Scale;
		public string ExplicitDefault { get; set; }
		/// <summary>
		/// Defaults to false, so the column is declared non-nullable unless Null is set.
		/// </summary>
		public bool Null { get; set; }
	}
}
