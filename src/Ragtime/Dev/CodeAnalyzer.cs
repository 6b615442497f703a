/*
 * Resolves Roslyn type symbols for a DevObject's metadata and attaches the resulting type info to
 * its tables, fields, reference targets and link targets. Run walks the tables from
 * DevObject.GetTables, then the root type, and records each processed metadata id in a static
 * dictionary shared by every instance, so later runs skip ids already present. When constructed
 * with a field, only fields with that field's Id are analyzed, the root is skipped and no id is
 * recorded. This lets the same object be analyzed again in full later.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;

namespace Ragtime.Dev
{
	class CodeAnalyzer
	{
		Metadata.FieldBase Field;
		DevObject DevObject;

		public CodeAnalyzer(DevObject devObject, Metadata.FieldBase field = null)
		{
			DevObject = devObject;
			Field = field;
		}

		/// <summary>
		/// In this mode, table analysis keeps only fields with Field.Id, AnalyzeRoot returns at
		/// once, and neither Run nor AnalyzeTable records ids in _Done.
		/// </summary>
		bool SingleFieldMode => Field != null;

		IProject Project => DevObject.Project;

		Metadata.IMetadataObject Metadata => DevObject.Metadata;

		public void Run()
		{
			// The root id is checked before any table, so once a full run has finished, later runs
			// for the same metadata, single-field ones included, do nothing.
			if (!ShouldAnalyze(Metadata.Id)) return;
			foreach (var (typeName, id, meta) in DevObject.GetTables())
				AnalyzeTable(typeName, id, meta);
			AnalyzeRoot();
			if (!SingleFieldMode)
				_Done[Metadata.Id] = true;
		}

		void AnalyzeRoot()
		{
			if (SingleFieldMode) return;
			// Root type info is built only when TypeInfo has none for the full name. GetSymbol is
			// called without throwing, so an unknown type passes a null symbol on to TypeBuilder.
			if (!TypeInfo.Has(Metadata.FullName))
			{
				var symbol = GetSymbol(Metadata.FullName, false);
				var codeInfo = new CodeInfo.TypeBuilder(Project).Run(symbol);
				TypeInfo.Create(codeInfo, DevObject.MetadataLoader.Load);
			}
		}

		/// <summary>
		/// metadataSomething may be an ITableLike, a sequence of FieldBase or a sequence of Field;
		/// any other non-null value throws OperationError. Tables with Guid.Empty as id are never
		/// recorded as done.
		/// </summary>
		void AnalyzeTable(string typeName, Guid id, object metadataSomething)
		{
			if (!ShouldAnalyze(id)) return;

			if (id != Guid.Empty && metadataSomething != null)
				Ragtime.Metadata.Cataloque.Initialize(null, metadataSomething);

			INamedTypeSymbol symbol = null;
			if (typeName != null)
			{
				symbol = GetSymbol(typeName) as INamedTypeSymbol;
				var codeInfo = new CodeInfo.TypeBuilder(Project).Run(symbol);
				TypeInfo.Create(codeInfo, DevObject.MetadataLoader.Load);
			}

			// Fields are resolved only when both a type symbol and field metadata exist; otherwise
			// only the table's own type info, if any, is created.
			if (symbol != null && metadataSomething != null)
			{
				IEnumerable<Metadata.FieldBase> fields;
				if (metadataSomething is Metadata.ITableLike tableLike) fields = tableLike.Fields;
				else if (metadataSomething is IEnumerable<Metadata.FieldBase> baseFields) fields = baseFields;
				else if (metadataSomething is IEnumerable<Metadata.Field> virtualFields) fields = virtualFields;
				else throw new OperationError("F725B92D056D", "metadataSomething: Bad type");

				if (Field != null)
					fields = fields.Where(b => b.Id == Field.Id);
				// fields is a lazy sequence enumerated twice: all non-virtual fields are resolved
				// before any virtual one.
				foreach (var field in fields.Where(b => !IsVirtual(b)))
					AnalyzeField(symbol, field);
				foreach (var field in fields.Where(b => IsVirtual(b)))
					AnalyzeVirtualField(symbol, field);
			}
			if (!SingleFieldMode)
				if (id != Guid.Empty)
					_Done[id] = true;
		}

		/// <summary>
		/// Each of three types is resolved independently, and only if not already set: the value
		/// type, the RefTo target and the LinkTo target. Each is taken from the same-named property
		/// on the class symbol. With throwException false, a missing property returns at once and
		/// skips the steps after it.
		/// </summary>
		void AnalyzeField(INamedTypeSymbol classSymbol, Metadata.FieldBase field, bool throwException = true)
		{
			if (!field.HasValueType)
			{
				var member = classSymbol.GetMembers(field.Name).FirstOrDefault() as IPropertySymbol;
				if (member == null)
				{
					OperationError.ThrowIf(throwException, "DECD6378843A", () => "Поле не найдено: " + field.Name);
					return;
				}
				var codeInfo = new CodeInfo.TypeBuilder(Project).Run(member.Type);
				((Ragtime.Metadata.IHasType)field).SetType(TypeInfo.Create(codeInfo, DevObject.MetadataLoader.Load));
			}
			if (field.IsReference)
			{
				if (!field.RefTo.HasTargetType)
				{
					var colMember = classSymbol.GetMembers(field.ColName).FirstOrDefault() as IPropertySymbol;
					if (colMember == null)
					{
						OperationError.ThrowIf(throwException, "1FF729A9F303", () => "RefTo-поле не найдено: " + field.ColName);
						return;
					}
					var codeInfo = new CodeInfo.TypeBuilder(Project).Run(colMember.Type);
					var typeInfo = TypeInfo.Create(codeInfo, DevObject.MetadataLoader.Load);
					((Ragtime.Metadata.IHasType)field.RefTo).SetType(typeInfo);
				}
			}
			if (field.IsLink)
			{
				if (!field.LinkTo.HasTargetType)
				{
					var linkMember = classSymbol.GetMembers(field.LinkTo.Name).FirstOrDefault() as IPropertySymbol;
					if (linkMember == null)
					{
						OperationError.ThrowIf(throwException, "DE4C37D196B2", () => "LinkTo-поле не найдено: " + field.LinkTo.Name);
						return;
					}
					var codeInfo = new CodeInfo.TypeBuilder(Project).Run(linkMember.Type);
					var typeInfo = TypeInfo.Create(codeInfo, DevObject.MetadataLoader.Load);
					((Ragtime.Metadata.IHasType)field.LinkTo).SetType(typeInfo);
				}
			}
		}

		/// <summary>
		/// The expression-based analyzer is tried first. If it fails, the type comes from the class
		/// property as for ordinary fields, and a type that is still missing or System.Object
		/// throws.
		/// </summary>
		void AnalyzeVirtualField(INamedTypeSymbol classSymbol, Metadata.FieldBase field)
		{
			var analyzer = new VirtualFieldAnalyzer(Project, field as Metadata.Field);
			if (!analyzer.Run())
			{
				AnalyzeField(classSymbol, field, true);
				if (!field.HasValueType || field.ValueType.IsSystemObject)
					throw new OperationError("3E6F95E9F515", $"Не удалось определить тип виртуального поля, анализируя его выражение. Поле: {classSymbol}/{field.GetPath()}");
			}
		}

		/// <summary>
		/// GetTypeByMetadataName takes CLR metadata names, so a nested type must be written as
		/// Outer+Inner.
		/// </summary>
		ITypeSymbol GetSymbol(string typeName, bool throwException = true)
		{
			var symbol = Project.Compilation.GetTypeByMetadataName(typeName);
			OperationError.ThrowIf(symbol == null && throwException, "6931C4A8E384", () => "Тип не найден: " + typeName);
			return symbol;
		}

		bool IsVirtual(Metadata.FieldBase fieldBase) => fieldBase is Metadata.Field field && field.IsVirtual;

		bool ShouldAnalyze(Guid id) => !_Done.ContainsKey(id);

		/// <summary>
		/// Static and concurrent, so completion marks are shared across all instances and threads;
		/// nothing here removes entries.
		/// </summary>
		static ConcurrentDictionary<Guid, bool> _Done = new ConcurrentDictionary<Guid, bool>();

	}
}
