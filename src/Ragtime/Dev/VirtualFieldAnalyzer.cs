using System;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace Ragtime.Dev
{
	/// <summary>
	/// Finds the type of a virtual field from its expression: the expression is compiled as a
	/// lambda over the owner table's type inside the project's compilation and the type it gives
	/// is set on the field. Run returns false when no type could be found.
	/// </summary>
	class VirtualFieldAnalyzer
	{
		readonly IProject Project;
		readonly Metadata.Field Field;

		public VirtualFieldAnalyzer(IProject project, Metadata.Field field)
		{
			Project = project;
			Field = field;
		}

		public bool Run()
		{
			var expression = Field?.Expression;
			var owner = Field?.GetOwner<Metadata.ITableLike>();
			if (string.IsNullOrWhiteSpace(expression) || owner == null || Project.Compilation == null)
				return false;
			// A bare member path is read as a path from the record, as the metadata builder does.
			if (!expression.Contains("=>"))
				expression = "_ => _." + expression;
			var code = $@"
				namespace ΞVirtualFieldAnalysis {{
					static class Ξ {{
						static T Type<T>(global::System.Linq.Expressions.Expression<global::System.Func<global::{owner.FullName}, T>> e) => default(T);
						static void Analyze() {{ var ξ = Type({expression}); }}
					}}
				}}";
			var options = Project.Compilation.SyntaxTrees.FirstOrDefault()?.Options as CSharpParseOptions;
			var tree = CSharpSyntaxTree.ParseText(code, options);
			var compilation = Project.Compilation.AddSyntaxTrees(tree);
			var model = compilation.GetSemanticModel(tree);
			var declarator = tree.GetRoot().DescendantNodes().OfType<VariableDeclaratorSyntax>().First();
			var type = (model.GetDeclaredSymbol(declarator) as ILocalSymbol)?.Type;
			if (type == null || type.TypeKind == TypeKind.Error || type.SpecialType == SpecialType.System_Object)
				return false;
			var codeInfo = new CodeInfo.TypeBuilder(Project).Run(type);
			var loader = new MetadataLoader(Project);
			((Metadata.IHasType)Field).SetType(TypeInfo.Create(codeInfo, loader.Load));
			return true;
		}
	}
}
