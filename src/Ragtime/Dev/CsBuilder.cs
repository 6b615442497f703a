/*
 * Base for templates that emit C# for a DevObject. It writes a header that disables listed
 * compiler warnings, opens namespace and partial class scopes, writes XML doc comments and builds
 * field-value expressions. Derived templates can edit DisabledWarnings and Using before Preamble
 * and MainNamespace write them. A nested template built from an owner shares its DevObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ragtime.Dev
{
	public abstract class CsBuilder<DevObject> : Templating.Template
		where DevObject : Dev.DevObject
	{
		/// <summary>
		/// The type parameter named DevObject hides the class of the same name and is constrained
		/// to Dev.DevObject.
		/// </summary>
		public readonly DevObject _;

		protected readonly List<string> DisabledWarnings = new List<string> { "1591", "1573", "0649", "0067", "1522", "0219" };

		protected readonly List<string> Using = new List<string> { };

		public CsBuilder(DevObject devObject)
			: base(Templating.Language.CS)
		{
			_ = devObject;
		}

		public CsBuilder(CsBuilder<DevObject> owner)
			: base(owner)
		{
			_ = owner._;
		}

		public void Preamble()
		{
			WriteLine($"// Этот файл сгенерирован автоматически. Его НЕЛЬЗЯ РЕДАКТИРОВАТЬ.");
			foreach (var warning in DisabledWarnings)
				WriteLine($"#pragma warning disable {warning}");
		}

		/// <summary>
		/// Usings are written inside the namespace block, indented by two. The suffix is appended
		/// directly, so namespace "A.B" with suffix ".Ui" gives "namespace A.B.Ui {".
		/// </summary>
		public Templating.Scope MainNamespace(string comment = null, string suffix = null) => WriteScope(
			true,
			() =>
			{
				if (comment != null) WriteLine($"// {comment}");
				WriteLine($"namespace {_.Metadata.Namespace}{suffix} {{");
				PushIndent(2);
				foreach (var line in Using)
				{
					WriteLine($"using {line};");
				}
				PopIndent();
			},
			() => WriteLine($"}}"),
			true
		);

		public Templating.Scope MainClass() => WriteScope(
			_.Metadata.Class.IsNotNullOrEmpty(),
			() => WriteLine($"partial class {_.Metadata.Class} {{"),
			() => WriteLine($"}}"),
			true
		);

		public void XmlDoc(Metadata.Documentation value)
		{
			XmlDoc("summary", value.Summary);
			// Remarks are written only when non-empty and different from the summary, so identical
			// text is not emitted twice.
			if (value.Remarks.IsNotNullOrEmpty() && value.Remarks != value.Summary)
				XmlDoc("remarks", value.Remarks);
		}

		public void XmlDoc(string summary) => XmlDoc("summary", summary);

		/// <summary>
		/// Blank leading and trailing lines are dropped. A single remaining line is trimmed and
		/// written inline, so "\nText\n" becomes "/// &lt;summary&gt;Text&lt;/summary&gt;".
		/// Multiple lines are written untrimmed, each after "/// ".
		/// </summary>
		public void XmlDoc(string tag, string value)
		{
			if (value.IsNullOrEmpty()) return;
			var lines = value.Split('\n').ToList();
			while (lines.Count > 0 && lines[0].Trim() == "")
				lines.RemoveAt(0);
			while (lines.Count > 0 && lines.Last().Trim() == "")
				lines.RemoveAt(lines.Count - 1);
			if (lines.Count == 0) return;
			if (lines.Count == 1)
				WriteLine($"/// <{tag}>{lines[0].Trim()}</{tag}>");
			else
			{
				WriteLine($"/// <{tag}>");
				WriteLines(lines, b => $"/// {b}");
				WriteLine($"/// </{tag}>");
			}
		}

		public void GeneratedCodeAttribute()
		{
			WriteLine($"[global::System.CodeDom.Compiler.GeneratedCode(\"Ragtime\", \"0\")]");
		}

		public Templating.Scope Region(string name) => WriteScope(
			() => WriteLine($"#region {name}"),
			() => WriteLine($"#endregion"),
			false
		);

		/// <summary>
		/// A string field is used as is, and a nullable one uses "?.", so a nullable field X gives
		/// "X?.ToString()".
		/// </summary>
		public string GetToString(Metadata.Field field)
		{
			if (field.ValueType.IsString)
				return field.Name;
			else if (field.ValueType.IsNullable)
				return field.Name + "?.ToString()";
			else
				return field.Name + ".ToString()";

		}

		/// <summary>
		/// "?" is appended only when the value type is not already nullable, so "int" becomes
		/// "int?".
		/// </summary>
		public string NullableTypeName(Metadata.FieldBase field)
		{
			var typeName = field.Type;
			if (!field.ValueType.IsNullable)
				typeName = typeName + "?";
			return typeName;
		}
	}
}
