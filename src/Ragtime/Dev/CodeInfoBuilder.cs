/*
 * Gathers type, field, method and alias descriptions for one DevObject into a CodeInfo.Root,
 * serializes it to JSON, and pairs it with the files whose timestamps it depends on. Run first
 * runs CodeAnalyzer so field types are resolved, then adds the root type, fields, methods and
 * aliases in that order. Every type goes through AddType, which keeps the first entry per name and
 * records the source or assembly files behind its symbol. Empty collections become null and, with
 * DefaultValueHandling.Ignore, are left out of the JSON.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.CodeAnalysis;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ragtime.Dev
{
	class CodeInfoBuilder
	{
		readonly DevObject DevObject;
		readonly Dictionary<string, CodeInfo.Type> _Types = new Dictionary<string, CodeInfo.Type>();
		readonly List<CodeInfo.Field> _Fields = new List<CodeInfo.Field>();
		readonly Dictionary<string, string> _Aliases = new Dictionary<string, string>();
		readonly List<CodeInfo.Method> _Methods = new List<CodeInfo.Method>();
		/// <summary>
		/// Keyed by path case-insensitively, so one file reached with different casing is stored
		/// once. The value is the last write time as a UTC FILETIME, and a later entry for the same
		/// path overwrites it.
		/// </summary>
		readonly Dictionary<string, long> _Dependencies = new Dictionary<string, long>(StringComparer.CurrentCultureIgnoreCase);

		public CodeInfoBuilder(DevObject devObject) => DevObject = devObject;

		IProject Project => DevObject.Project;
		Metadata.IMetadataObject Metadata => DevObject.Metadata;

		/// <summary>
		/// Запуск построения данных о типе для объекта генерации
		/// </summary>
		public DataContainer Run()
		{
			// Must run first: AnalyzeFields reads ValueType, RefTo.TargetType and
			// LinkTo.TargetType, which the analyzer assigns.
			new CodeAnalyzer(DevObject).Run();
			AddType(TypeInfo.Create(Metadata.FullName));
			AnalyzeFields();
			AnalyzeMethods();
			AnalyzeAliases();
			var root = new CodeInfo.Root
			{
				// ReSharper disable once UseNullPropagation
				Types = _Types.Count == 0 ? null : _Types,
				// ReSharper disable once UseNullPropagation
				Fields =  _Fields.Count == 0 ? null : _Fields.ToArray(),
				Methods = _Methods.Count == 0 ? null : _Methods.ToArray(),
				Aliases = _Aliases.Count == 0 ? null : _Aliases
			};

			var serializer = new JsonSerializer
			{
				DefaultValueHandling = DefaultValueHandling.Ignore
			};
			var data = JObject.FromObject(root, serializer);
			var dependencies = _Dependencies.Select(b => new DataContainer.FileReference { Path = b.Key, Ticks = b.Value }).ToArray();
			return new DataContainer
			{
				Data = data,
				Dependencies = dependencies
			};
		}

		/// <summary>
		/// Adds the value type, plus the reference target or else the active-link target; a
		/// reference field never adds a link target. The comment reads Owner.Field, with "?" when
		/// no named owner is found.
		/// </summary>
		void AnalyzeFields()
		{
			foreach (var fieldBase in Metadata.GetFields(false, true, true))
			{
				AddType(fieldBase.ValueType);
				if (fieldBase.IsReference)
					AddType(fieldBase.RefTo.TargetType);
				else if (fieldBase.IsActiveLink)
					AddType(fieldBase.LinkTo.TargetType);


				var field = fieldBase as Metadata.Field;
				var f = new CodeInfo.Field
				{
					Id = fieldBase.Id,
					Comment = (fieldBase.GetOwner<Ragtime.Metadata.IHasName>()?.Name ?? "?") + "." + fieldBase.Name,
					Type = fieldBase.ValueType.FullName,
					RefToType = fieldBase.IsReference ? fieldBase.RefTo.TargetType.FullName : null,
					LinkToType = fieldBase.IsActiveLink ? fieldBase.LinkTo.TargetType.FullName : null,
					VirtualPath = field?.VirtualPath,
					VirtualPathSource = field?.VirtualPathSource
				};
				// UI settings are copied only for virtual fields; for other fields Ui stays null
				// and is omitted from the JSON.
				if (field?.IsVirtual ?? false)
				{
					f.Ui = new CodeInfo.FieldUi
					{
						Caption = fieldBase.Ui.Caption,
						Description = fieldBase.Ui.Description,
						Format = fieldBase.Ui.Format,
						Hidden = fieldBase.Ui.Hidden,
						Precision = fieldBase.Ui.Precision,
						ReadOnly = fieldBase.Ui.ReadOnly
					};
				}
				_Fields.Add(f);
			}
		}

		void AnalyzeMethods()
		{
			foreach (var (method, tag) in DevObject.GetMethods())
			{
				_Methods.Add(new CodeInfo.Method
				{
					Tag = tag,
					Name = method.Name,
					ReturnType = method.ReturnType?.ToString(),
					Parameters = method.Parameters.Select(p => new CodeInfo.Parameter { Name = p.Name, Type = p.Type.ToString() }).ToArray()
				});
				// Each file declaring the method becomes a dependency; GetFileReference returns
				// null for a path-less or missing file, and AddDependency drops nulls.
				foreach (var c in method.DeclaringSyntaxReferences)
					AddDependency(GetFileReference(c.SyntaxTree.FilePath));
			}
		}

		void AnalyzeAliases()
		{
			// Each alias maps its name to the CodeInfo type name, and the symbol is passed in
			// directly, so AddType needs no lookup by name.
			foreach (var (name, symbol) in DevObject.GetAliases())
			{
				var type = new CodeInfo.TypeBuilder(Project).Run(symbol);
				AddType(type, symbol);
				_Aliases[name] = type.Name;
			}
		}

		/// <summary>
		/// A relative path is combined with Project.Directory, so "Model/Order.cs" is resolved
		/// under the project folder. A null path or a file that does not exist yields null.
		/// </summary>
		DataContainer.FileReference GetFileReference(string path)
		{
			if (path == null) return null;
			if (!Path.IsPathRooted(path))
				path = Path.Combine(Project.Directory, path);
			var fileInfo = new FileInfo(path);
			if (!fileInfo.Exists) return null;
			return new DataContainer.FileReference
			{
				Path = path,
				Ticks = fileInfo.LastWriteTime.ToFileTimeUtc()
			};

		}

		/// <summary>
		/// Results are cached per type. The sources are tried in order: the source file named by
		/// MetadataLocationAttribute, then its assembly; then the declaring syntax files; then the
		/// assembly of the first location. If none applies, the result is empty. A first location
		/// without a metadata module throws.
		/// </summary>
		DataContainer.FileReference[] GetDependencies(ITypeSymbol type)
		{
			if (type == null) return new DataContainer.FileReference[0];
			return Project.Cached("GetDependencies", type, () =>
			{
				var attribute = type.GetAttributes().FirstOrDefault(b => b.AttributeClass.ToString() == typeof(Ragtime.Metadata.MetadataLocationAttribute).FullName);
				if (attribute != null)
				{
					// Constructor arguments are read by position: index 0 is the assembly name and
					// index 3 the source path.
					var assemblyName = (string)attribute.ConstructorArguments[0].Value;
					var sourcePath = (string)attribute.ConstructorArguments[3].Value;
					var dep = GetFileReference(sourcePath);
					if (dep == null && assemblyName != null)
						dep = GetFileReference(Project.GetAssemblyPath(assemblyName));
					if (dep != null)
						return new[] { dep };
				}

				var deps = new List<DataContainer.FileReference>();
				foreach (var b in type.DeclaringSyntaxReferences)
				{
					var dep = GetFileReference(b.SyntaxTree.FilePath);
					if (dep != null)
						deps.Add(dep);
				}
				if (deps.Count > 0) return deps.ToArray();

				if (type.Locations.Length > 0)
				{
					var location = type.Locations[0];
					OperationError.ThrowIf(location.MetadataModule == null, "C7B70A3B34F9", "Похоже, код для анализа был сгенерирован неверно");
					var dep = GetAssemblyReference(location.MetadataModule.Name);
					if (dep != null)
						return new[] { dep };
				}

				return new DataContainer.FileReference[0];
			});
		}


		/// <summary>
		/// The cache key is lowercased so differently cased names share one entry. The extension is
		/// stripped before lookup, so "Foo.dll" is looked up as "Foo".
		/// </summary>
		DataContainer.FileReference GetAssemblyReference(string assemblyName)
		{
			if (assemblyName == null) return null;
			return Project.Cached("GetAssemblyReference", assemblyName.ToLower(), () =>
			{
				var fileName = Project.GetAssemblyPath(Path.ChangeExtension(assemblyName, null));
				if (fileName == null) return null;
				var fileInfo = new FileInfo(fileName);
				if (!fileInfo.Exists) return null;
				return new DataContainer.FileReference
				{
					Path = fileName,
					Ticks = fileInfo.LastWriteTime.ToFileTimeUtc()
				};
			});
		}

		void AddType(TypeInfo type)
		{
			// Types unknown to TypeInfo are skipped without any dependency being recorded.
			if (!TypeInfo.Has(type.FullName)) return;
			AddType(type.CodeInfo);
		}

		void AddType(CodeInfo.Type type, INamedTypeSymbol symbol = null)
		{
			// The first type registered under a name wins, and a repeat adds no dependencies.
			// Without a symbol, the name is looked up as a metadata name, and a miss yields no
			// dependencies.
			if (_Types.ContainsKey(type.Name)) return;
			_Types[type.Name] = type;
			if (symbol == null)
				symbol = Project.Compilation.GetTypeByMetadataName(type.Name);
			foreach (var b in GetDependencies(symbol))
				AddDependency(b);
		}

		void AddDependency(DataContainer.FileReference r)
		{
			if (r != null)
				_Dependencies[r.Path] = r.Ticks;
		}
	}
}
