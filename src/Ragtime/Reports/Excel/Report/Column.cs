using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Ragtime.Data;
using Ragtime.Metadata;

namespace Ragtime.Reports.Excel.Report
{
	/// <summary>
	/// Узел дерева колонок отчета. Лист - колонка со значениями (CIndex), узел с детьми - заголовок
	/// группы над своими листьями. Корень дерева не рисуется: строки заголовка 1..Depth-1.
	/// </summary>
	public class Column<R> where R : class
	{
		public string Title;
		/// <summary>
		/// Путь pivot-колонки: ключ значения в PivotData строки.
		/// </summary>
		public string Path;
		public bool Totals;
		public string PivotFieldName;
		public Column<R> PivotParent;
		/// <summary>
		/// Загружает представления значений строки до чтения GetValue; null, если не нужно.
		/// </summary>
		public Action<R> Prepare;
		/// <summary>
		/// Номер колонки листа (с 1); назначается только листьям.
		/// </summary>
		public int CIndex;

		public readonly ChildList Children;

		public Column()
		{
			Children = new ChildList(this);
		}

		public Column<R> Parent { get; private set; }

		Field _Field;
		Func<R, object> _Getter;
		/// <summary>
		/// Для ссылок и перечислений выводится представление, загружаемое через Prepare.
		/// </summary>
		public Field Field
		{
			get => _Field;
			set
			{
				_Field = value;
				Prepare = null;
				_Getter = null;
				if (value == null) return;
				var getValue = Record<R>.GetValueGetter(value);
				if (value.IsPresentable)
				{
					_Getter = Record<R>.GetPresentationGetter(value);
					Prepare = r => Ragtime.Presentation.Service.Load(value, getValue(r));
				}
				else
					_Getter = getValue;
			}
		}

		public bool IsLeaf => Children.Count == 0;

		public bool IsPivot => Path != null || PivotParent != null;

		/// <summary>
		/// Значение колонки в строке; без поля (или без строки) - null.
		/// </summary>
		public object GetValue(R row) => row == null || _Getter == null ? null : _Getter(row);

		/// <summary>
		/// Агрегат из PivotData приводится к типу поля значения, например сумма int-поля, пришедшая
		/// как long, выводится как int.
		/// </summary>
		public object TransformValue(object value)
		{
			if (value == null || value is DBNull) return null;
			var type = Field?.ValueType?.UnnullifiedType;
			if (type == null || type.IsInstanceOfType(value) || !(value is IConvertible) || !typeof(IConvertible).IsAssignableFrom(type) || type.IsEnum)
				return value;
			try
			{
				return Convert.ChangeType(value, type);
			}
			catch (Exception e) when (e is InvalidCastException || e is FormatException || e is OverflowException)
			{
				return value;
			}
		}

		/// <summary>
		/// Формат числа ячейки по типу поля: даты, дробные и целые числа; иначе null (общий).
		/// </summary>
		public string NumberFormat
		{
			get
			{
				var type = Field?.ValueType;
				if (type == null || Field.IsPresentable) return null;
				if (type.IsDateTime || type.IsDateTimeOffset) return "dd.mm.yyyy hh:mm";
				if (type.IsDateLike) return "dd.mm.yyyy";
				if (type.IsFloat) return "#,##0.00";
				if (type.IsInteger || type.IsLong) return "#,##0";
				return null;
			}
		}

		/// <summary>
		/// Листья в порядке вывода слева направо. Корень без детей листом не считается.
		/// </summary>
		public IEnumerable<Column<R>> GetLeaves()
		{
			if (IsLeaf)
			{
				if (Parent != null) yield return this;
				yield break;
			}
			foreach (var child in Children)
				foreach (var leaf in child.GetLeaves())
					yield return leaf;
		}

		public int StartCIndex => IsLeaf ? CIndex : Children[0].StartCIndex;

		public int EndCIndex => IsLeaf ? CIndex : Children[Children.Count - 1].EndCIndex;

		/// <summary>
		/// Число уровней дерева, включая этот узел: у листа 1.
		/// </summary>
		public int Depth => IsLeaf ? 1 : 1 + Children.Max(a => a.Depth);

		int _Level;
		/// <summary>
		/// Уровень вложенности: задается корню, у потомков на 1 больше, чем у родителя.
		/// </summary>
		public int Level
		{
			get => Parent == null ? _Level : Parent.Level + 1;
			set => _Level = value;
		}

		int _Height;
		/// <summary>
		/// Высота заголовка в строках. Корню задается явно; лист занимает все строки до низа
		/// заголовка, группа - столько, чтобы под ней поместились ее дети, так что все листья
		/// кончаются на одной строке.
		/// </summary>
		public int Height
		{
			get
			{
				if (Parent == null) return _Height;
				var rows = AvailableRows;
				return IsLeaf ? rows : rows - (Depth - 1);
			}
			set => _Height = value;
		}

		/// <summary>
		/// Строки от верха этого узла до низа заголовка. Корень занимает один (невидимый) уровень.
		/// </summary>
		int AvailableRows
		{
			get
			{
				if (Parent == null) return _Height;
				var parentRows = Parent.AvailableRows;
				return parentRows - (Parent.Parent == null ? 1 : Parent.Height);
			}
		}

		public class ChildList : System.Collections.ObjectModel.Collection<Column<R>>
		{
			readonly Column<R> _Owner;

			internal ChildList(Column<R> owner)
			{
				_Owner = owner;
			}

			protected override void InsertItem(int index, Column<R> item)
			{
				item.Parent = _Owner;
				base.InsertItem(index, item);
			}

			protected override void SetItem(int index, Column<R> item)
			{
				item.Parent = _Owner;
				base.SetItem(index, item);
			}
		}
	}
}
