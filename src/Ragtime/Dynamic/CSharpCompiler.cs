using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using StackExchange.Profiling;

namespace Ragtime
{
	/// <summary>
	/// Compiles generated C# source into an in-memory assembly. The source may use every assembly
	/// loaded in the process; Purpose names the assembly and the profiler step.
	/// </summary>
	public class CSharpCompiler
	{
		/// <summary>When set, each compilation is timed as a MiniProfiler step.</summary>
		public static bool ProfilingEnabled;

		public CSharpCompiler(string purpose)
		{
			_Purpose = purpose;
		}

		private readonly string _Purpose;
		private readonly StringBuilder _Code = new StringBuilder();

		public string Code => _Code.ToString();

		/// <summary>Hash of the source written so far: equal code gives an equal hash.</summary>
		public Guid CodeHash => Utils.MurmurGuid(Code.AsUtf8());

		public CSharpCompiler SetCode(string code)
		{
			_Code.Clear().Append(code);
			return this;
		}

		public CSharpCompiler AppendLine(string line)
		{
			_Code.AppendLine(line);
			return this;
		}

		/// <summary>
		/// Compiles the code into a new assembly and loads it. On errors throws (throwException) or
		/// gives null.
		/// </summary>
		public Assembly Compile(bool throwException = true)
		{
			using (ProfilingEnabled ? StackExchange.Profiling.MiniProfiler.Current?.Step("Compile " + _Purpose) : null)
			{
				var code = Code;
				var tree = CSharpSyntaxTree.ParseText(code, new CSharpParseOptions(LanguageVersion.Latest));
				var name = "Ragtime.Dynamic." + _Purpose + "_" + CodeHash.ToString("N");
				var compilation = CSharpCompilation.Create(name, new[] { tree }, GetReferences(),
					new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary, optimizationLevel: OptimizationLevel.Release, allowUnsafe: true));
				using (var stream = new MemoryStream())
				{
					var result = compilation.Emit(stream);
					if (!result.Success)
					{
						if (!throwException)
							return null;
						var errors = result.Diagnostics.Where(b => b.Severity == DiagnosticSeverity.Error).Select(b => b.ToString());
						throw new InvalidOperationException($"Compilation of '{_Purpose}' failed:\n{string.Join("\n", errors)}\n{code}");
					}
					return Assembly.Load(stream.ToArray());
				}
			}
		}

		/// <summary>
		/// References to the platform assemblies and every assembly loaded from a file, rebuilt
		/// when more assemblies have been loaded since the last call.
		/// </summary>
		private static List<MetadataReference> GetReferences()
		{
			var assemblies = AppDomain.CurrentDomain.GetAssemblies()
				.Where(b => !b.IsDynamic && !string.IsNullOrEmpty(b.Location))
				.ToArray();
			lock (_Lock)
			{
				if (_References == null || _ReferencedCount != assemblies.Length)
				{
					var platform = (AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES") as string ?? "")
						.Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries);
					_References = platform.Concat(assemblies.Select(b => b.Location))
						.Distinct(StringComparer.OrdinalIgnoreCase)
						.Select(b => (MetadataReference)MetadataReference.CreateFromFile(b))
						.ToList();
					_ReferencedCount = assemblies.Length;
				}
				return _References;
			}
		}

		private static readonly object _Lock = new object();
		private static List<MetadataReference> _References;
		private static int _ReferencedCount;
	}
}
