/*
 * Builds an IColumnDeclaration that describes a database column, in one of three ways: from a
 * metadata Field's storage settings and value type, from the ColumnDeclarationAttribute on a
 * reflected member, or by copying another declaration. Each constructor fills a new
 * ColumnDeclaration. The write-only setters can then override single values before Build hands
 * back that same object. For fields, the value type is mapped to a LinqToDB DataType, and length,
 * precision and scale come from storage parameters, with defaults that depend on the type.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using Ragtime.Metadata;

using Ragtime.Dev;
using LinqToDB;

namespace Ragtime.Data
{
	public class ColumnDeclarationBuilder
	{
		/// <summary>
		/// Keyed by CLR full name so it can be matched against TypeInfo.PrimitiveTypeName. Enums
		/// resolve to the System.Enum key and become Int16, and nullable types resolve to their
		/// underlying type. Names not listed give DataType.Undefined.
		/// </summary>
		private static Dictionary<string, DataType> _DataTypes = new Dictionary<string, DataType>
		{
			{ typeof(bool).FullName, DataType.Boolean },
			{ typeof(byte).FullName, DataType.Byte },
			{ typeof(sbyte).FullName, DataType.SByte },
			{ typeof(decimal).FullName, DataType.Decimal },
			{ typeof(float).FullName, DataType.Single },
			{ typeof(double).FullName, DataType.Double },
			{ typeof(short).FullName, DataType.Int16 },
			{ typeof(int).FullName, DataType.Int32 },
			{ typeof(long).FullName, DataType.Int64 },
			{ typeof(ushort).FullName, DataType.UInt16 },
			{ typeof(uint).FullName, DataType.UInt32 },
			{ typeof(ulong).FullName, DataType.UInt64 },
			{ typeof(char).FullName, DataType.Char },
			{ typeof(string).FullName, DataType.NVarChar },
			{ typeof(object).FullName, DataType.Variant },
			{ typeof(DateTime).FullName, DataType.DateTime2 },
			{ typeof(DateTimeOffset).FullName, DataType.DateTimeOffset },
			{ typeof(TimeSpan).FullName, DataType.Time },
			{ typeof(Guid).FullName, DataType.Guid },
			{ typeof(System.Enum).FullName, DataType.Int16 }
		};

		/// <summary>
		/// Everything comes from field.Storage and field.ValueType; defaultCanBeNull is consulted
		/// only when the storage leaves CanBeNull unset.
		/// </summary>
		public ColumnDeclarationBuilder(Field field, bool? defaultCanBeNull = null)
		{
			_Result = new ColumnDeclaration();
			_Field = field;
			_DefaultCanBeNull = defaultCanBeNull;
			AnalyzeType();
		}

		/// <summary>
		/// Attribute values come first, and the member name only fills a Name or FieldName that the
		/// attribute left null. Without the attribute, OperationError.ThrowIf receives
		/// throwException; if it returns, _Result stays null and Build returns null.
		/// </summary>
		public ColumnDeclarationBuilder(MemberInfo member, bool throwException = true)
		{
			_Member = member;
			_Source = _Member.GetCustomAttribute<ColumnDeclarationAttribute>(false);
			if (_Source == null)
			{
				OperationError.ThrowIf(throwException, "DE5133AB6AC5", _Member.Name + ": Не найден атрибут [ColumnDeclarationAttribute]");
				return;
			}
			_Result = new ColumnDeclaration();
			AnalyzeSource();
			AnalyzeReflection(throwException);
		}

		/// <summary>
		/// Copies all eight values of source into a separate object, so later setter calls leave
		/// source unchanged.
		/// </summary>
		public ColumnDeclarationBuilder(IColumnDeclaration source)
		{
			_Result = new ColumnDeclaration();
			_Source = source;
			AnalyzeSource();
		}

		readonly Field _Field;
		readonly MemberInfo _Member;
		readonly IColumnDeclaration _Source;
		readonly bool? _DefaultCanBeNull;
		readonly ColumnDeclaration _Result;

		/// <summary>
		/// Returns the same instance on every call, so setter calls made after Build still change
		/// the declaration already returned.
		/// </summary>
		public IColumnDeclaration Build() { return _Result; }

		#region Установщики

		public string FieldName { set => _Result.FieldName = value; }
		public string Name { set => _Result.Name = value; }
		public int? Length { set => _Result.Length = value; }
		public int? Scale { set => _Result.Scale = value; }
		public int? Precision { set => _Result.Precision = value; }
		public DataType DataType { set => _Result.DataType = value; }
		public string ExplicitDefault { set => _Result.ExplicitDefault = value; }
		public bool Null { set => _Result.Null = value; }

		#endregion

		/// <summary>
		/// Reads Storage.Param and falls back to defaultValue when it is empty. "max" maps to
		/// Int32.MaxValue, and text that does not parse leaves Length as it was (null on a fresh
		/// declaration). Example: an empty Param on a non-array string field gives "30", so Length
		/// is 30.
		/// </summary>
		private void SetLength(string defaultValue = null)
		{
			var param = _Field.Storage.Param;
			if (param.IsNullOrEmpty())
				param = defaultValue;
			if (param.Eq("max"))
				_Result.Length = Int32.MaxValue;
			else if (Int32.TryParse(param, out var length))
				_Result.Length = length;
		}
		/// <summary>
		/// Precision shares Storage.Param with length, but no data type case calls both. With no
		/// default and an empty Param, Precision stays null.
		/// </summary>
		private void SetPrecision(string defaultValue = null)
		{
			var param = _Field.Storage.Param;
			if (param.IsNullOrEmpty())
				param = defaultValue;
			if (Int32.TryParse(param, out var result))
				_Result.Precision = result;
		}
		/// <summary>
		/// Scale reads the second parameter, Param2. Example for a decimal field with Param "10",
		/// an empty Param2 and Ui.Precision 2: precision 10 and scale 2. If Param is empty as well,
		/// precision falls back to 18.
		/// </summary>
		private void SetScale(string defaultValue = null)
		{
			var param = _Field.Storage.Param2;
			if (param.IsNullOrEmpty())
				param = defaultValue;
			if (Int32.TryParse(param, out var result))
				_Result.Scale = result;
		}

		private void AnalyzeSource()
		{
			_Result.FieldName = _Source.FieldName;
			_Result.Name = _Source.Name;
			_Result.Length = _Source.Length;
			_Result.Scale = _Source.Scale;
			_Result.Precision = _Source.Precision;
			_Result.DataType = _Source.DataType;
			_Result.ExplicitDefault = _Source.ExplicitDefault;
			_Result.Null = _Source.Null;
		}
		/// <summary>
		/// Fills only the names the attribute left null, using the member name for both the column
		/// name and the field name.
		/// </summary>
		private void AnalyzeReflection(bool throwException = true)
		{
			if (_Result.Name == null)
				_Result.Name = _Member.Name;
			if (_Result.FieldName == null)
				_Result.FieldName = _Member.Name;
		}

		/// <summary>
		/// Pairs the mapped DataType with whether the source was a non-byte array, which only
		/// changes the default NVarChar length.
		/// </summary>
		struct DataTypeInfo
		{
			public DataType Value;
			public bool IsArray;

			public DataTypeInfo(DataType value, bool isArray = false)
			{
				Value = value;
				IsArray = isArray;
			}
		}

		private void AnalyzeType()
		{
			_Result.Name = _Field.Storage.Name;
			// Nullability precedence: the storage setting, then the constructor default, then
			// whether the value type is nullable.
			if (_Field.Storage.CanBeNull.HasValue)
				_Result.Null = _Field.Storage.CanBeNull.Value;
			else if (_DefaultCanBeNull.HasValue)
				_Result.Null = _DefaultCanBeNull.Value;
			else
				_Result.Null = _Field.ValueType.IsNullable;
			var tInfo = GetDataType();
			_Result.DataType = tInfo.Value;
			// Each case sets the sizing its type needs; any DataType without a case throws
			// OperationError naming the field.
			switch (tInfo.Value)
			{
				case DataType.Undefined: break;
				case DataType.Binary: { SetLength("64"); break; }
				case DataType.Blob: { SetLength("max"); break; }
				case DataType.Boolean: break;
				case DataType.Byte: break;
				case DataType.Char: { SetLength("30"); break; }
				case DataType.Date: break;
				case DataType.DateTime: break;
				case DataType.DateTime2: { SetPrecision(); break; }
				case DataType.DateTimeOffset: { SetPrecision(); break; }
				case DataType.UInt64:
				// UInt64 is sized like Decimal: precision defaults to 18, and scale defaults to
				// the field's UI precision when that is set.
				case DataType.Decimal: { SetPrecision("18"); SetScale(_Field.Ui.Precision?.ToString()); break; }
				case DataType.Double: { SetPrecision(); break; }
				case DataType.Guid: break;
				case DataType.Image: break;
				case DataType.Int16: break;
				case DataType.Int32:
				case DataType.UInt16: break;
				case DataType.Int64:
				case DataType.UInt32: break;
				case DataType.Money: break;
				case DataType.NChar: { SetLength("30"); break; }
				case DataType.NText: break;
				// Non-byte arrays are stored as NVarChar with a default length of 4000, while a
				// plain string defaults to 30.
				case DataType.NVarChar: { SetLength(tInfo.IsArray ? "4000" : "30"); break; }
				case DataType.SByte: break;
				case DataType.Single: break;
				case DataType.SmallDateTime: break;
				case DataType.SmallMoney: break;
				case DataType.Text: break;
				case DataType.Time: { SetPrecision(); break; }
				case DataType.VarBinary: { SetLength("max"); break; }
				case DataType.VarChar: { SetLength("30"); break; }
				case DataType.Variant: break;
				default: throw new OperationError("60B6AC275E33", "Unsupported type: " + tInfo.ToString() + ". Field: " + _Field.Name);
			}
			_Result.ExplicitDefault = _Field.Storage.DefaultValue;
		}

		private DataTypeInfo GetDataType()
		{
			var result = GetDataType(_Field.ValueType);
			// An explicit storage type replaces the mapped value but keeps IsArray. So a string[]
			// stored as VarChar gets VarChar's default length of 30, not 4000.
			if (_Field.Storage.Type != DataType.Undefined)
				result.Value = _Field.Storage.Type;
			return result;
		}

		/// <summary>
		/// Byte arrays become VarBinary (length max), and other arrays become NVarChar flagged as
		/// arrays. A null or unmapped type is Undefined and gets no sizing.
		/// </summary>
		private DataTypeInfo GetDataType(TypeInfo type)
		{
			if (type == null)
				return new DataTypeInfo(DataType.Undefined);
			if (type.IsArray)
				return type.IsByteArray ? new DataTypeInfo(DataType.VarBinary) : new DataTypeInfo(DataType.NVarChar, true);
			if (_DataTypes.TryGetValue(type.PrimitiveTypeName, out var value))
				return new DataTypeInfo(value);
			return new DataTypeInfo(DataType.Undefined);
		}
	}
}
