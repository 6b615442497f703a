using System;
using System.IO;
using System.Linq;
using Microsoft.CodeAnalysis;
using Xunit;

namespace Ragtime.Tests
{
	// The dev tooling through the example host (examples/DevHost): the generators and the designer
	// run on the sample reference book Catalog.Material (Code, Name, SubstituteRef -> Material).
	public class DevToolTests
	{
		static readonly string Sample = Path.Combine(AppContext.BaseDirectory, "Material.metadata");

		[Fact]
		public void GeneratedClassHasTheFieldsAndCompiles()
		{
			var output = DevHost.Host.Generate(Sample);

			Assert.Contains("public string Code {", output.Backend);
			Assert.Contains("public string Name {", output.Backend);
			Assert.Contains("public Guid SubstituteRef {", output.Backend);
			// Code info keeps generic types apart: Slaves is not taken for the Log list built before it.
			Assert.Contains("\"Type\": \"System.Collections.Generic.List<Ragtime.RefObject.IRefObject>\"", output.CodeInfo);
			Assert.Contains("[Ragtime.DataService.Service(\"Catalog.Material\")]", output.Backend);
			Assert.Contains("SubstituteRef?: string;", output.Web);
			Assert.Contains("\"fullName\": \"Catalog.Material\"", output.Manifest);
			Assert.Contains("ColumnDeclaration(Name=\"Code\"", output.DbTool);

			// The generated entity class compiles against the platform.
			var host = new DevHost.Host(Path.GetTempPath(), "DevHost.Sample");
			host.Compile(new[] { output.Backend });
			Assert.Empty(host.Compilation.GetDiagnostics().Where(b => b.Severity == DiagnosticSeverity.Error));
		}

		[Fact]
		public void DesignerTreeHasTheFields()
		{
			var lines = DevHost.Host.Designer(Sample).Split('\n').Select(b => b.Trim()).ToArray();

			Assert.Equal("RefObject: Material  Id=5e0c7a41-3d2b-4f8e-9a61-2c4b7d9e1f03  Namespace=Catalog  Name=Material", lines[0]);
			Assert.Contains("Code  Name=Code  Type=string", lines);
			Assert.Contains("Name  Name=Name  Type=string", lines);
			Assert.Contains("RefTo: Material  Type=Material", lines);
		}

		[Fact]
		public void MetametadataFindsTheItemTypesInTheCore()
		{
			// The metadata model lives in the core assembly Ragtime (there is no Ragtime.Dev assembly).
			var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".metadata");
			File.WriteAllText(file, "<Metametadata Id=\"2c06da22-31e8-49e3-bbb2-3620f6edf23a\" Namespace=\"Ragtime.Metadata\" Name=\"Metametadata\" />");
			try
			{
				var output = DevHost.Host.Generate(file);
				Assert.Contains("public partial class RefObject: Item {", output.Backend);
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void UnknownRootElementIsRefused()
		{
			var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".metadata");
			File.WriteAllText(file, "<Spreadsheet Id=\"0b6b3c0e-8f0e-4a55-9d57-3f2a1c7e5d11\" Namespace=\"Catalog\" Name=\"Prices\" />");
			try
			{
				var ex = Assert.Throws<TypeLoadException>(() => DevHost.Host.Generate(file));
				Assert.Contains("Ragtime.Dev.Spreadsheet.DevObject", ex.Message);
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}
