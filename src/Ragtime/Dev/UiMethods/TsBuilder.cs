/*
 * Emits TypeScript wrappers for the methods marked with UiAttribute on the runtime type that
 * matches the current metadata id. Static methods become exported functions that go through the
 * data service call. Instance methods become class methods that call
 * this._methods.callInstanceMethod.
 */
using System;
using System.Linq;
using System.Reflection;
using Ragtime.Client;
using Ragtime.Metadata;

namespace Ragtime.Dev.UiMethods
{
	public class TsBuilder<T> : Ragtime.Dev.TsBuilder<T> where T : DevObject
	{
		public TsBuilder(Ragtime.Dev.TsBuilder<T> owner) : base(owner)
		{
		}

		public ITableLike Entity;

		public bool Static, Instance;

		public override void Run()
		{
var type = Cataloque.GetType(_.Metadata.Id, false);
// If the catalogue lookup returns null, nothing is written.
if (type == null) return;

var methods = type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
	.Where(_ => true);

// The two filters combine, so with both flags false no method passes.
if (!Static) methods = methods.Where(b => !b.IsStatic);
if (!Instance) methods = methods.Where(b => b.IsStatic);

BlankLine(1);
foreach (var method in methods)
{
	var uiAttribute = method.GetCustomAttributes().OfType<UiAttribute>().FirstOrDefault();
	if (uiAttribute != null)
	{
		try
		{
			if (method.IsStatic) StaticMethod(method);
			else InstanceMethod(method);
		}
		catch (Exception ex)
		{
			// The exception is rewrapped with the type and method name, keeping the original as
			// the inner exception.
			throw new Exception("Ошибка при генерации ts-кода для метода " + type.FullName + "." + method.Name + ": " + ex.Message, ex);
		}
	}
}
		}

		void StaticMethod(MethodInfo method)
		{
			var parameters = Utils.Join(method.GetParameters().Select(p => p.Name + ": " + GetTypeName(p.ParameterType)), ",");
			var returnType = method.ReturnType == null ? "void" : GetTypeName(method.ReturnType);
			var paramsCall = Utils.Join(method.GetParameters().Select(b => b.Name), ",");

			// Arguments are sent as an object in shorthand form, so each key equals its parameter
			// name, for example { id,name }.
			WriteLine($"export function {method.Name}({parameters}): Promise<{returnType}> {{ return {Lib.Ragtime.DataService.Call}<{returnType}>(`{_.Metadata.FullName}`, `{method.Name}`, {{ {paramsCall} }}); }}");
		}

		void InstanceMethod(MethodInfo method)
		{
			var parameters = Utils.Join(method.GetParameters().Select(p => p.Name + ": " + GetTypeName(p.ParameterType)), ",");
			var returnType = method.ReturnType == null ? "void" : GetTypeName(method.ReturnType);
			var paramsCall = Utils.Join(method.GetParameters().Select(b => b.Name), ",");

			// Uses the same argument object as the static form, scoped to the instance.
			WriteLine($"public {method.Name}({parameters}): Promise<{returnType}> {{ return this._methods.callInstanceMethod<{returnType}>('{_.Metadata.FullName}', '{method.Name}', {{ {paramsCall} }}); }}");
		}
	}
}
