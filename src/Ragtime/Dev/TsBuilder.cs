using System;
using System.Collections.Generic;
using System.Linq;
using Ragtime.Metadata;

namespace Ragtime.Dev
{
	/// <summary>
	/// Base template for generated TypeScript modules; _ holds the object being generated and is
	/// shared with nested builders. Imported names are written as symbols: when the text is done,
	/// the import list goes where Header put its marker and every imported name gets a local
	/// name that cannot clash with the module's own exports.
	/// </summary>
	public abstract class TsBuilder<T> : Templating.Template
		where T : DevObject
	{
		public readonly T _;

		/// <summary>
		/// Modules imported whole ("import * as") whether the text uses them or not.
		/// </summary>
		public List<string> Aliases => Field("Ts.Aliases", () => new List<string>());

		public TsBuilder(T devObject)
			: base(Templating.Language.TS)
		{
			_ = devObject;
			AddSymbolProcessor("Ts.Imports", ResolveImports);
		}

		public TsBuilder(TsBuilder<T> owner)
			: base(owner)
		{
			_ = owner._;
		}

		public void Preamble()
		{
			WriteLine($"// Этот файл сгенерирован автоматически. Его НЕЛЬЗЯ РЕДАКТИРОВАТЬ.");
			WriteLine($"/* tslint:disable */");
		}

		/// <summary>The place of the module's import list.</summary>
		public void Header()
		{
			WriteLine($"{new ImportsSymbol()}");
		}

		/// <summary>Type id of the module's object, as a value (typeId) and as a type (TypeId).</summary>
		public void TypeId(IHasId entity)
		{
			if (entity == null)
				return;
			WriteLine($"export const typeId = `{entity.Id.ToString()}`;");
			WriteLine($"export type TypeId = typeof typeId;");
		}

		public void Icon(IUi ui)
		{
			if (ui?.Icon == null)
				return;
			WriteLine($"export const icon = `{ui.Icon}`;");
		}

		/// <summary>Metadata of the module's object, read through the metadata catalogue service.</summary>
		public void GetMetadata()
		{
			BlankLine();
			WriteLine($"export function getMetadata(): Promise<any> {{ return {Lib.Ragtime.Metadata}.GetItem(`{_.Metadata.Id.ToString()}`); }}");
		}

		public void JsDoc(Metadata.Documentation value)
		{
			if (value == null)
				return;
			JsDoc(value.Remarks.IsNotNullOrEmpty() && value.Remarks != value.Summary
				? value.Summary + "\n" + value.Remarks
				: value.Summary);
		}

		public void JsDoc(string value)
		{
			if (value.IsNullOrEmpty()) return;
			var lines = value.Split('\n').Select(b => b.TrimEnd('\r').Replace("*/", "* /")).ToList();
			while (lines.Count > 0 && lines[0].Trim() == "")
				lines.RemoveAt(0);
			while (lines.Count > 0 && lines.Last().Trim() == "")
				lines.RemoveAt(lines.Count - 1);
			if (lines.Count == 0) return;
			if (lines.Count == 1)
				WriteLine($"/** {lines[0].Trim()} */");
			else
			{
				// A template line loses its leading blanks, so the comment lines start with "*".
				WriteLine($"/**");
				WriteLines(lines, b => $"* {b}");
				WriteLine($"*/");
			}
		}

		/// <summary>
		/// TypeScript type of a value: primitives by kind, enums and entities by their generated
		/// modules (Values, Dto), other types through GetUnknownTypeName, else any.
		/// </summary>
		public string GetTypeName(TypeInfo type)
		{
			if (type == null)
				return "void";
			if (type.IsByteArray)
				return "string";
			if (type.IsCollection)
				return GetTypeName(type.ElementType) + "[]";
			if (type.IsMetadataItem)
			{
				if (type.IsEnum)
					return Reference(type.GetMetadataItem<Metadata.Item>(), "Values");
				if (type.IsTableLike)
					return Reference(type.GetMetadataItem<Metadata.Item>(), "Dto");
			}
			if (type.IsString || type.IsGuid || type.FullName.StartsWith("Ragtime.Ref<"))
				return "string";
			if (type.IsNumber)
				return "number";
			if (type.IsBoolean)
				return "boolean";
			if (type.IsDateLike || type.IsTime)
				return "Date";
			return GetUnknownTypeName(type) ?? "any";
		}

		public string GetTypeName(Type type) => GetTypeName(TypeInfo.Create(type));

		/// <summary>Name for types GetTypeName does not know; null gives any.</summary>
		protected virtual string GetUnknownTypeName(TypeInfo type) => null;

		/// <summary>
		/// Name of a member of the module generated for item: nested tables live in namespaces
		/// named after them inside their metadata object's module (see TableLike.WebBuilder).
		/// </summary>
		private string Reference(Metadata.Item item, string member)
		{
			var metadataObject = item.GetMetadataObject();
			var path = new List<string>();
			for (var i = item; i != null && !i.IsTopLevel; i = i.GetOwner())
				if (i is ITableLike table)
					path.Insert(0, table.Name);
			path.Add(member);
			if (metadataObject.FullName == _.Metadata.FullName)
				return path.Join(".");
			return Symbol(new ImportSymbol(metadataObject.FullName, "*")) + "." + path.Join(".");
		}

		/// <summary>
		/// Gives every import symbol in use its local name and writes the import list.
		/// </summary>
		private void ResolveImports(HashSet<string> keys)
		{
			var imports = keys.Select(b => Symbols.TryGetValue(b, out var s) ? s as ImportSymbol : null)
				.Where(b => b != null)
				.ToList();
			foreach (var module in Aliases.Where(b => !imports.Any(i => i.Module == b && i.Name == "*")))
			{
				var symbol = new ImportSymbol(module, "*");
				imports.Add(symbol);
			}
			var locals = new HashSet<string>();
			string Local(string name)
			{
				var plain = "$" + new string(name.Select(c => char.IsLetterOrDigit(c) || c == '_' ? c : '_').ToArray());
				var result = plain;
				for (var i = 1; !locals.Add(result); i++)
					result = plain + "_" + i;
				return result;
			}
			var lines = new List<string>();
			foreach (var module in imports.GroupBy(b => b.Module).OrderBy(b => b.Key, StringComparer.Ordinal))
			{
				foreach (var whole in module.Where(b => b.Name == "*"))
				{
					whole.Value = Local(module.Key);
					lines.Add($"import * as {whole.Value} from \"{module.Key}\";");
				}
				var named = module.Where(b => b.Name != "*").OrderBy(b => b.Name, StringComparer.Ordinal).ToList();
				foreach (var symbol in named)
					symbol.Value = Local(symbol.Name);
				if (named.Count > 0)
					lines.Add($"import {{ {named.Select(b => b.Name + " as " + b.Value).Join(", ")} }} from \"{module.Key}\";");
			}
			foreach (var key in keys)
				if (Symbols.TryGetValue(key, out var s) && s is ImportsSymbol)
					s.Value = string.Join(Environment.NewLine, lines);
		}
	}
}
