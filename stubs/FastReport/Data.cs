// Stand-in for FastReport (see Report.cs): the report's data dictionary.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;

namespace FastReport.Data
{
	public enum ColumnBindableControl { Text, RichText, Picture, CheckBox, Custom }

	public class Parameter : Base
	{
		public Parameter() { }
		public Parameter(string name) { Name = name; }
		public Type DataType { get; set; }
		/// <summary>
		/// In this stub the value is only stored and never evaluates Expression. In FastReport, a
		/// parameter with an expression gets its value by calculating that expression while the
		/// report runs.
		/// </summary>
		public object Value { get; set; }
		public string Expression { get; set; } = "";
	}

	public class ParameterCollection : IEnumerable<Parameter>
	{
		readonly List<Parameter> _Items = new List<Parameter>();
		public int Count => _Items.Count;
		public void Add(Parameter value) => _Items.Add(value);
		public void Clear() => _Items.Clear();
		public Parameter FindByName(string name) => _Items.FirstOrDefault(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase));
		public IEnumerator<Parameter> GetEnumerator() => _Items.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class DataComponentBase : Base
	{
		public string Alias { get; set; } = "";
		public string ReferenceName { get; set; } = "";
		public bool Enabled { get; set; } = true;
	}

	public class ColumnCollection : IEnumerable<Column>
	{
		readonly Column _Owner;
		internal ColumnCollection(Column owner) { _Owner = owner; }
		public int Count => _Owner.Children.OfType<Column>().Count();
		public void Add(Column value) => _Owner.AddChild(value);
		public void Remove(Column value)
		{
			_Owner.Children.Remove(value);
			value.Parent = null;
		}
		public Column FindByAlias(string alias) => this.FirstOrDefault(a => string.Equals(a.Alias, alias, StringComparison.OrdinalIgnoreCase));
		public Column FindByName(string name) => this.FirstOrDefault(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase));
		public IEnumerator<Column> GetEnumerator() => _Owner.Children.OfType<Column>().ToList().GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	/// <summary>
	/// A value of a data row; a column holding rows itself is a (nested) data source.
	/// </summary>
	public class Column : DataComponentBase
	{
		public Column() { Columns = new ColumnCollection(this); }
		public Type DataType { get; set; }
		public string PropName { get; set; } = "";
		public PropertyDescriptor PropDescriptor { get; set; }
		public ColumnBindableControl BindableControl { get; set; }
		public ColumnCollection Columns { get; }
	}

	public class DataSourceBase : Column
	{
		List<object> _Rows = new List<object>();
		public int CurrentRowNo { get; set; }
		public int RowCount => _Rows.Count;
		public object CurrentRow => CurrentRowNo >= 0 && CurrentRowNo < _Rows.Count ? _Rows[CurrentRowNo] : null;

		internal virtual IEnumerable GetData() => null;

		/// <summary>
		/// Reads the rows: a top source from its registered data, a nested one from the property of
		/// its parent's current row.
		/// </summary>
		public void Init()
		{
			IEnumerable data = GetData();
			if (data == null && Parent is DataSourceBase parent)
			{
				var row = parent.CurrentRow;
				var value = row == null ? null : Expressions.GetMember(row, PropName.Length > 0 ? PropName : Name);
				data = value is IEnumerable e && !(value is string) ? e : value == null ? null : new[] { value };
			}
			_Rows = data == null ? new List<object>() : data.Cast<object>().ToList();
			CurrentRowNo = 0;
		}
	}

	public class BusinessObjectDataSource : DataSourceBase
	{
		internal IEnumerable Data;
		internal override IEnumerable GetData() => Data;
	}

	public class DataSourceCollection : IEnumerable<DataSourceBase>
	{
		internal readonly List<DataSourceBase> Items = new List<DataSourceBase>();
		public int Count => Items.Count;
		public void Remove(DataComponentBase value) => Items.Remove(value as DataSourceBase);
		public IEnumerator<DataSourceBase> GetEnumerator() => Items.ToList().GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public class Dictionary : Base
	{
		public ParameterCollection Parameters { get; } = new ParameterCollection();
		public DataSourceCollection DataSources { get; } = new DataSourceCollection();

		internal Dictionary(Report report) { Report = report; }

		/// <summary>
		/// Adds a data source over the rows, with a column per public property of the row type;
		/// maxNestingLevel above 1 also expands properties of those properties.
		/// </summary>
		public void RegisterBusinessObject(IEnumerable data, string name, int maxNestingLevel, bool enabled)
		{
			var existing = FindDataSource(name);
			if (existing != null) DataSources.Remove(existing);
			var source = new BusinessObjectDataSource
			{
				Name = name,
				Alias = name,
				ReferenceName = name,
				Data = data,
				DataType = data?.GetType(),
				Enabled = enabled,
				Report = Report,
			};
			AddColumns(source, GetElementType(data?.GetType()), maxNestingLevel);
			DataSources.Items.Add(source);
		}

		static Type GetElementType(Type type)
		{
			if (type == null) return null;
			if (type.IsArray) return type.GetElementType();
			var enumerable = type.GetInterfaces().Concat(new[] { type })
				.FirstOrDefault(a => a.IsGenericType && a.GetGenericTypeDefinition() == typeof(IEnumerable<>));
			return enumerable?.GetGenericArguments()[0];
		}

		static void AddColumns(Column owner, Type type, int levels)
		{
			if (type == null || levels <= 0) return;
			foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(type))
			{
				var column = new Column
				{
					Name = property.Name,
					Alias = property.Name,
					PropName = property.Name,
					PropDescriptor = property,
					DataType = property.PropertyType,
					BindableControl = property.PropertyType == typeof(bool) ? ColumnBindableControl.CheckBox : ColumnBindableControl.Text,
				};
				owner.Columns.Add(column);
				if (levels > 1 && !property.PropertyType.IsPrimitive && property.PropertyType != typeof(string))
					AddColumns(column, property.PropertyType, levels - 1);
			}
		}

		/// <summary>
		/// Rows for a source of the template or a new one.
		/// </summary>
		internal void RegisterData(IEnumerable data, string name)
		{
			if (FindDataSource(name) is BusinessObjectDataSource source)
				source.Data = data;
			else
				RegisterBusinessObject(data, name, 1, true);
		}

		public Base FindByName(string name)
		{
			foreach (var source in DataSources)
			{
				if (source.Name == name) return source;
				var found = source.AllObjects.FirstOrDefault(a => a.Name == name);
				if (found != null) return found;
			}
			return Parameters.FindByName(name);
		}

		internal DataSourceBase FindDataSource(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool Match(DataComponentBase a) =>
				string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase)
				|| string.Equals(a.ReferenceName, name, StringComparison.OrdinalIgnoreCase)
				|| string.Equals(a.Alias, name, StringComparison.OrdinalIgnoreCase);
			return DataSources.FirstOrDefault(Match)
				?? DataSources.SelectMany(a => a.AllObjects.OfType<DataSourceBase>()).FirstOrDefault(Match);
		}

		/// <summary>
		/// The name, or the name with the first free number appended.
		/// </summary>
		public string CreateUniqueName(string name)
		{
			var used = new HashSet<string>(
				DataSources.SelectMany(a => new Base[] { a }.Concat(a.AllObjects)).Select(a => a.Name)
					.Concat(Parameters.Select(a => a.Name)),
				StringComparer.OrdinalIgnoreCase);
			if (!used.Contains(name)) return name;
			for (int i = 1; ; i++)
				if (!used.Contains(name + i)) return name + i;
		}

		/// <summary>
		/// Only Parameter elements and elements whose name ends in DataSource are read here. Each
		/// such source becomes a BusinessObjectDataSource, whatever its element name, and other
		/// elements of the dictionary, such as connections, relations and totals, are skipped.
		/// FastReport instead restores each object as the type its element names.
		/// </summary>
		internal override void Load(XElement e)
		{
			foreach (var x in e.Elements())
			{
				var kind = x.Name.LocalName;
				if (kind == "Parameter")
					Parameters.Add(new Parameter((string)x.Attribute("Name") ?? "")
					{
						DataType = Type.GetType((string)x.Attribute("DataType") ?? "", false),
						Expression = (string)x.Attribute("Expression") ?? "",
					});
				else if (kind.EndsWith("DataSource"))
				{
					var source = (BusinessObjectDataSource)LoadColumn(x, new BusinessObjectDataSource());
					source.Report = Report;
					DataSources.Items.Add(source);
				}
			}
		}

		static Column LoadColumn(XElement e, Column column)
		{
			column.Name = (string)e.Attribute("Name") ?? "";
			column.Alias = (string)e.Attribute("Alias") ?? column.Name;
			column.ReferenceName = (string)e.Attribute("ReferenceName") ?? column.Name;
			column.PropName = (string)e.Attribute("PropName") ?? column.Name;
			column.Enabled = (string)e.Attribute("Enabled") != "false";
			column.DataType = Type.GetType((string)e.Attribute("DataType") ?? "", false);
			foreach (var x in e.Elements())
			{
				var kind = x.Name.LocalName;
				if (kind == "Column") column.Columns.Add(LoadColumn(x, new Column()));
				else if (kind.EndsWith("DataSource")) column.Columns.Add(LoadColumn(x, new BusinessObjectDataSource()));
			}
			return column;
		}
	}
}
