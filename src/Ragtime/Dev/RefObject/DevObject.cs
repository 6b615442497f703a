/*
 * Generates code and analysis text for a reference object by passing itself to builder classes,
 * and reads the Roslyn compilation to find the entity type's numerator methods and motion field
 * types. GetAliases yields each motion's Id string paired with the type of a matching field.
 * GetReg looks up CodeInfo.Aliases with that same Id string to reach a motion's metadata item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Ragtime.Metadata;

namespace Ragtime.Dev.RefObject {
	public class DevObject : DevObject<Metadata.RefObject> {
		public override string PrepareCodeAnalisys() => new AnalysisBuilder(this).Text;
		public override IEnumerable<(string, Guid, object)> GetTables() => AnalysisBuilder.GetTables(Metadata);

		/// <summary>
		/// Attributes are matched by comparing the attribute class's display string with
		/// NumeratorAttribute's full name. Because this is an iterator, the public and non-static
		/// checks throw only when the result is enumerated, at the offending method. Each match is
		/// tagged "Numerator".
		/// </summary>
		public override IEnumerable<(IMethodSymbol, string)> GetMethods() {
			var @class = Project.Compilation.GetTypeByMetadataName(Metadata.EntityTypeName);
			foreach (var member in @class.GetMembers()) {
				if (member.Kind == SymbolKind.Method) {
					if (member.GetAttributes().Any(b => b.AttributeClass.ToString() == typeof(NumeratorAttribute).FullName)) {
						var method = (IMethodSymbol)member;
						ApplicationError.ThrowIf(method.DeclaredAccessibility != Accessibility.Public, () => "Метод должен быть публичным: " + @class + "." + method);
						ApplicationError.ThrowIf(method.IsStatic, () => "Метод не должен быть static: " + @class + "." + method);
						yield return (method, nameof(NumeratorAttribute).Replace("Attribute", ""));
					}
				}
			}
		}

		public override IEnumerable<(string, INamedTypeSymbol)> GetAliases() {
			if (Metadata.Motions.Count > 0) {
				// The '+' selects the nested type that holds the motion fields.
				var typeCollection = Project.Compilation.GetTypeByMetadataName(Metadata.EntityTypeName + "+ΞMotionsΞ");
				foreach (var motion in Metadata.Motions) {
					// Each field is named Ξ followed by the Murmur hash of the motion type's UTF-8
					// bytes. A motion with no such field raises the coded error below.
					var member = $"Ξ{Utils.MurmurString(Utils.AsUtf8(motion.Type))}";
					var field = typeCollection.GetMembers(member).FirstOrDefault() as IFieldSymbol;
					OperationError.ThrowIf(field == null, "177EF6FDEBCA", () => "motion-поле не найдено. Motion.Type=" + motion.Type);
					var id = motion.Id.ToString();
					yield return (id, field.Type as INamedTypeSymbol);
				}
			}
		}

		protected override string GenerateBackend() => new BackendFileBuilder(this).Text;
		protected override string GenerateWeb() => new WebFileBuilder(this).Text;
		public override string GenerateCli() => new CliFileBuilder(this).Text;
		public override (string, IEnumerable<string>) GenerateDbTool(string tranId) {
			var builder = new DbToolBuilder(this, tranId);
			return (builder.Text, builder.Dependencies);
		}

		public IMetadataObject GetReg(Motion motion) {
			var key = motion.Id.ToString();
			var type = TypeInfo.Get(CodeInfo.Aliases[key]);
			return type.GetMetadataItem<IMetadataObject>();
		}
	}
}
