using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Newtonsoft.Json;
using Ragtime.Dev;
using Ragtime.Metadata;
using Ragtime.Metadata.Design;

namespace DevHost
{
	/// <summary>
	/// The design tool's part, and no more: an IProject over a Roslyn compilation of the given sources,
	/// the generation pipeline of one .metadata file, and its designer tree.
	/// </summary>
	public sealed class Host : IProject
	{
		readonly ConcurrentDictionary<(string, object), object> _Cache = new ConcurrentDictionary<(string, object), object>();

		public Host(string directory, string unitName)
		{
			Directory = directory;
			UnitName = unitName;
			Compile(new string[0]);
		}

		public string UnitName { get; }
		public string Directory { get; }
		public Compilation Compilation { get; private set; }
		public Project Project => null;
		// No built assembly of the unit: metadata comes from the file, types from the compilation.
		public Assembly Assembly => null;

		public T Cached<T>(string region, object key, Func<T> create) => (T)_Cache.GetOrAdd((region, key), _ => create());

		public string GetAssemblyPath(string name) => References().FirstOrDefault(b => Path.GetFileNameWithoutExtension(b) == name);

		public long GetFileDate(string filePath) => Ragtime.Utils.GetFileDate(filePath);

		/// <summary>The project's compilation: the given sources against the platform and the runtime.</summary>
		public void Compile(IEnumerable<string> sources)
		{
			Compilation = CSharpCompilation.Create(UnitName,
				sources.Where(b => b != null).Select(b => CSharpSyntaxTree.ParseText(b)),
				References().Select(b => MetadataReference.CreateFromFile(b)),
				new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
			_Cache.Clear();
		}

		static IEnumerable<string> References() =>
			((string)AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES")).Split(Path.PathSeparator)
				.Concat(System.IO.Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
				.GroupBy(b => Path.GetFileName(b)).Select(b => b.First());

		/// <summary>What each step of the pipeline returns.</summary>
		public sealed class Output
		{
			public string Analysis, CodeInfo, Backend, Web, Cli, Manifest, DbTool;
			public string[] DbToolDependencies;
		}

		/// <summary>
		/// Loads the file with Factory and DevObject.Create, compiles the analysis code it prepares,
		/// then runs the generators on the code info taken from that compilation.
		/// </summary>
		public static Output Generate(string file, string unitName = "DevHost.Sample", string transition = "Main_0001_Sample")
		{
			file = Path.GetFullPath(file);
			var host = new Host(Path.GetDirectoryName(file), unitName);
			var stub = Factory.GetStub(file);
			IDevObject dev = DevObject.Create(host, stub);
			var result = new Output { Analysis = dev.PrepareCodeAnalisys() };
			host.Compile(new[] { result.Analysis });
			var codeInfo = dev.GetCodeInfo().Data;
			result.CodeInfo = codeInfo.ToString();
			result.Backend = dev.GenerateBackend(codeInfo);
			result.Web = dev.GenerateWeb(codeInfo);
			result.Cli = dev.GenerateCli();
			result.Manifest = JsonConvert.SerializeObject(dev.GenerateManifest(codeInfo), Formatting.Indented);
			var (db, json) = dev.GenerateDbTool(transition);
			result.DbTool = db;
			result.DbToolDependencies = json?.ToArray();
			return result;
		}

		/// <summary>Loads the file into the designer of its root element and prints the tree.</summary>
		public static string Designer(string file)
		{
			var root = XDocument.Load(file).Root;
			var type = typeof(Factory).Assembly.GetType("Ragtime.Metadata." + root.Name.LocalName + "+Designer", true);
			var designer = (IDesignObject)System.Activator.CreateInstance(type);
			designer.Load(new Microsoft.Language.Xml.XmlElement(root));
			var text = new StringBuilder();
			Print(designer.Node, 0, text);
			return text.ToString();
		}

		static void Print(IDesignNode node, int depth, StringBuilder text)
		{
			// The caption, then the properties the file set (browsable ones holding other than their default).
			var values = node.GetType().GetProperties()
				.Where(b => b.GetCustomAttribute<System.ComponentModel.BrowsableAttribute>()?.Browsable == true)
				.Select(b => (b.Name, Value: b.GetValue(node)))
				.Where(b => b.Value != null && !b.Value.Equals(b.Value.GetType().IsValueType ? System.Activator.CreateInstance(b.Value.GetType()) : null))
				.Select(b => b.Name + "=" + b.Value);
			text.Append(new string(' ', depth * 2)).Append(node.Caption).AppendLine(string.Concat(values.Select(b => "  " + b)));
			foreach (var child in node.Children)
				Print(child, depth + 1, text);
		}
	}

	static class Program
	{
		static int Main(string[] args)
		{
			if (args.Length == 0)
			{
				Console.Error.WriteLine("usage: DevHost <file.metadata> [output directory]");
				return 2;
			}
			try
			{
				var output = Host.Generate(args[0]);
				var name = Path.GetFileNameWithoutExtension(args[0]);
				var dir = args.Length > 1 ? args[1] : null;
				Write(dir, name + ".analysis.cs", "PrepareCodeAnalisys", output.Analysis);
				Write(dir, name + ".codeinfo.json", "GetCodeInfo", output.CodeInfo);
				Write(dir, name + ".cs", "GenerateBackend", output.Backend);
				Write(dir, name + ".ts", "GenerateWeb", output.Web);
				Write(dir, name + ".cli.cs", "GenerateCli", output.Cli);
				Write(dir, name + ".manifest.json", "GenerateManifest", output.Manifest);
				Write(dir, name + ".dbtool.cs", "GenerateDbTool", output.DbTool + "\n// dependencies: " + string.Join(", ", output.DbToolDependencies ?? new string[0]));
				Write(dir, name + ".designer.txt", "Designer", Host.Designer(args[0]));
				return 0;
			}
			catch (Exception ex)
			{
				Console.Error.WriteLine(ex.GetType().Name + ": " + ex.Message);
				return 1;
			}
		}

		static void Write(string dir, string fileName, string step, string text)
		{
			if (dir == null)
			{
				Console.WriteLine("===== " + step + " =====");
				Console.WriteLine(text);
				return;
			}
			System.IO.Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, fileName), text);
			Console.WriteLine(step + ": " + Path.Combine(dir, fileName));
		}
	}
}
