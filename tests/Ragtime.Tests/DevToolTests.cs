/*
 * Checks the code generators, the designer tree, metadata loading and table discovery by feeding
 * small metadata XML documents to DevHost.Host and to Ragtime.Metadata.Factory. Most tests write a
 * temporary .metadata file, generate from it inside try/finally so the file is deleted even when
 * an assertion fails, and then inspect the generated text. Two tests also compile the backend
 * output with a fresh DevHost.Host and require no error diagnostics. The Order backend is
 * generated once, lazily, and shared by the tests that parse it into a Roslyn syntax tree to check
 * where statements sit.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;
using Xunit;

namespace Ragtime.Tests
{
	// The dev tooling through the example host (examples/DevHost): the generators and the designer
	// run on the sample reference book Catalog.Material (Code, Name, SubstituteRef -> Material).
	public class DevToolTests
	{
		/// <summary>
		/// Material.metadata is read from the test output directory, so it must be copied there
		/// with the build; every test using Sample reads the same file and none writes to it.
		/// </summary>
		static readonly string Sample = Path.Combine(AppContext.BaseDirectory, "Material.metadata");

		[Fact]
		public void GeneratedClassHasTheFieldsAndCompiles()
		{
			// One Generate call returns several texts from the same metadata: Backend C#, CodeInfo
			// JSON, Web typings, the Manifest and DbTool declarations; each assertion below checks
			// one of them.
			var output = DevHost.Host.Generate(Sample);

			Assert.Contains("public string Code {", output.Backend);
			Assert.Contains("public string Name {", output.Backend);
			// The reference field becomes a Guid property on the backend, but an optional string
			// in the web typings asserted further down.
			Assert.Contains("public Guid SubstituteRef {", output.Backend);
			// Code info keeps generic types apart: Slaves is not taken for the Log list built before it.
			Assert.Contains("\"Type\": \"System.Collections.Generic.List<Ragtime.RefObject.IRefObject>\"", output.CodeInfo);
			Assert.Contains("[Ragtime.DataService.Service(\"Catalog.Material\")]", output.Backend);
			Assert.Contains("SubstituteRef?: string;", output.Web);
			Assert.Contains("\"fullName\": \"Catalog.Material\"", output.Manifest);
			Assert.Contains("ColumnDeclaration(Name=\"Code\"", output.DbTool);

			// The generated entity class compiles against the platform.
			var host = new DevHost.Host(Path.GetTempPath(), "DevHost.Sample");
			// The host in the temp directory compiles just this one source; warnings are allowed,
			// and only diagnostics of Error severity fail the test.
			host.Compile(new[] { output.Backend });
			Assert.Empty(host.Compilation.GetDiagnostics().Where(b => b.Severity == DiagnosticSeverity.Error));
		}

		[Fact]
		public void DesignerTreeHasTheFields()
		{
			// Lines are trimmed so the tree's indentation doesn't matter; only the root must be on
			// the first line, while field lines may come in any order.
			var lines = DevHost.Host.Designer(Sample).Split('\n').Select(b => b.Trim()).ToArray();

			Assert.Equal("RefObject: Material  Id=5e0c7a41-3d2b-4f8e-9a61-2c4b7d9e1f03  Namespace=Catalog  Name=Material", lines[0]);
			Assert.Contains("Code  Name=Code  Type=string", lines);
			Assert.Contains("Name  Name=Name  Type=string", lines);
			// The reference field shows as a RefTo node labelled by its target type Material
			// rather than by the field name.
			Assert.Contains("RefTo: Material  Type=Material", lines);
		}

		[Fact]
		public void MetametadataFindsTheItemTypesInTheCore()
		{
			// The metadata model lives in the core assembly Ragtime (there is no Ragtime.Dev assembly).
			var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".metadata");
			// The root element name selects the kind of item to generate; a Metametadata root
			// makes the generator emit the metadata model classes themselves, such as RefObject.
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
		public void BackNameAddsTheTransitionBackToTheSourceState()
		{
			// LoadFromXml builds the metadata object straight from XML, without the generator; the
			// single declared Transition carries a BackName.
			var order = Ragtime.Metadata.Factory.LoadFromXml<Ragtime.Metadata.RefObject>(XElement.Parse(
				"<RefObject Id=\"6d1f2b3a-7c4e-4a59-8b21-0e3f5a6c7d81\" Namespace=\"Catalog\" Name=\"Order\"><StateModel>" +
				"<State Name=\"Draft\" Value=\"0\" /><State Name=\"Sent\" Value=\"10\" />" +
				"<Transition Name=\"Send\" From=\"Draft\" To=\"Sent\" BackName=\"Recall\" /></StateModel></RefObject>"));

			var recall = order.StateModel.Transitions.Single(b => b.Name == "Recall");
			// The back transition swaps the ends of the one it comes from: Send goes Draft to
			// Sent, so Recall must go Sent to Draft.
			Assert.Equal(("Sent", "Draft"), (recall.From, recall.To));
		}

		[Fact]
		public void DateDependentFieldGivesTheRefBookItsHistoryTable()
		{
			var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".metadata");
			// DependsOnDate on Value is what makes the generator add the date-dependent part,
			// exposed as a Records(date) query over DateDep rows.
			File.WriteAllText(file, "<RmRefBook Id=\"1b7e0c52-4d3f-4e86-a2c9-5f0d8e6b3a14\" Namespace=\"Catalog\" Name=\"Rate\" NamePlural=\"Rates\" ShortName=\"rate\">" +
				"<RmField Name=\"Code\" Type=\"string\" Storage.Size=\"10\" /><RmField Name=\"Value\" Type=\"decimal\" DependsOnDate=\"true\" />" +
				"<Key><Field Name=\"Code\" /></Key></RmRefBook>");
			try
			{
				var output = DevHost.Host.Generate(file);
				Assert.Contains("public static IQueryable<DateDep> Records(DateTime date)", output.Backend);
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void TrimRuleCompiles()
		{
			var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".metadata");
			// Rules.Trim adds trimming code to the Code property; this test only requires that
			// code to compile, not any trimming behaviour.
			File.WriteAllText(file, "<RefObject Id=\"5e0c7a41-3d2b-4f8e-9a61-2c4b7d9e1f07\" Namespace=\"Catalog\" Name=\"Trimmed\"><Field Name=\"Code\" Type=\"string\" Storage.Size=\"10\" Rules.Trim=\"true\" /></RefObject>");
			try
			{
				var host = new DevHost.Host(Path.GetTempPath(), "DevHost.Sample");
				host.Compile(new[] { DevHost.Host.Generate(file).Backend });
				Assert.Empty(host.Compilation.GetDiagnostics().Where(b => b.Severity == DiagnosticSeverity.Error));
			}
			finally
			{
				File.Delete(file);
			}
		}

		// An order with editions, a table part and a state model that goes back to Draft.
		static readonly Lazy<string> Order = new Lazy<string>(() =>
		{
			// The file exists only while Generate runs; Lazy runs this body once, so every test
			// that parses Order sees the same backend text.
			var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".metadata");
			File.WriteAllText(file, "<RefObject Id=\"6d1f2b3a-7c4e-4a59-8b21-0e3f5a6c7d82\" Namespace=\"Catalog\" Name=\"Order\">" +
				"<TrackHistory>true</TrackHistory><UseEditions>true</UseEditions><TablePart Name=\"Line\" NamePlural=\"Lines\"><Field Name=\"Quantity\" Type=\"decimal\" /></TablePart>" +
				"<StateModel><State Name=\"Draft\" Value=\"0\" /><State Name=\"Sent\" Value=\"10\" />" +
				"<Transition Name=\"Send\" From=\"Draft\" To=\"Sent\" /><Transition Name=\"Recall\" From=\"Sent\" To=\"Draft\" /></StateModel></RefObject>");
			try
			{
				return DevHost.Host.Generate(file).Backend;
			}
			finally
			{
				File.Delete(file);
			}
		});

		/// <summary>
		/// Parses the shared Order backend anew on each call and returns the one node of type T
		/// that matches; Single throws when none or several match, which fails the calling test.
		/// </summary>
		static T Node<T>(Func<T, bool> match) where T : SyntaxNode =>
			Microsoft.CodeAnalysis.CSharp.CSharpSyntaxTree.ParseText(Order.Value).GetRoot().DescendantNodes().OfType<T>().Single(match);

		[Fact]
		public void LoadedTablePartRowsAreLinkedToTheOwner()
		{
			// The loaded rows are in the list when it is linked, so each gets the order as its Owner.
			var load = Node<Microsoft.CodeAnalysis.CSharp.Syntax.MethodDeclarationSyntax>(b => b.Identifier.Text == "LoadLines").ToString();
			// Compares positions inside the method text: the assignment to the backing list must
			// come before LinkLines(false); the whole method text is the failure message.
			Assert.True(load.IndexOf("ΞLines = result;") < load.IndexOf("LinkLines(false);"), load);
		}

		[Fact]
		public void EveryTransitionBackToDraftEntersTheDraft()
		{
			// Not only built-in transitions: a user transition back to Draft enters it as well.
			var enter = Node<Microsoft.CodeAnalysis.CSharp.Syntax.IfStatementSyntax>(b => b.Condition.ToString() == "!state.Draft && newState.Draft");
			// The Draft-entering if must not sit inside any if whose condition is
			// builtInTransition != null, so it also runs for user-defined transitions.
			Assert.DoesNotContain(enter.Ancestors().OfType<Microsoft.CodeAnalysis.CSharp.Syntax.IfStatementSyntax>(), b => b.Condition.ToString() == "builtInTransition != null");
		}

		[Fact]
		public void TablesOfAnObjectAreItsMetadata()
		{
			var order = Ragtime.Metadata.Factory.LoadFromXml<Ragtime.Metadata.RefObject>(XElement.Parse(
				"<RefObject Id=\"6d1f2b3a-7c4e-4a59-8b21-0e3f5a6c7d83\" Namespace=\"Catalog\" Name=\"Order\"><TablePart Name=\"Line\" /></RefObject>"));

			// GetTables yields the object first and then its table parts, as tuples whose entity
			// is the metadata item; Same checks identity, not equality.
			var tables = Ragtime.Dev.TableLike.CodeAnalyzer.GetTables(order.FullName, order.Id, order).Select(b => b.entity).ToArray();
			Assert.Equal(2, tables.Length);
			Assert.Same(order, tables[0]);
			Assert.Same(order.TableParts.Get("Line"), tables[1]);
		}

		[Fact]
		public void UnknownRootElementIsRefused()
		{
			var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".metadata");
			File.WriteAllText(file, "<Spreadsheet Id=\"0b6b3c0e-8f0e-4a55-9d57-3f2a1c7e5d11\" Namespace=\"Catalog\" Name=\"Prices\" />");
			try
			{
				// The generator looks up a type named Ragtime.Dev.<root element>.DevObject; when
				// no such type exists it throws TypeLoadException naming it.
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
