// Stand-in for the method-decorator weaver (MethodDecorator.Fody, not served by the package registry
// here) that Ragtime's TraceAttribute is written for: a Fody weaver over FodyHelpers and Mono.Cecil.
// Each method of a type marked with a decorator attribute (one whose class has Init(object,
// MethodBase, object[]), OnEntry(), OnExit(), OnException(Exception) and, optionally,
// OnTaskContinuation(Task)), and each method so marked, becomes
//
//     var a = new Attr(); a.Init(this or null, <the MethodBase>, new object[] { args });
//     a.OnEntry();
//     try { <body> } catch (Exception e) { a.OnException(e); throw; }
//     a.OnExit();
//     task?.ContinueWith(a.OnTaskContinuation, ExecuteSynchronously);  // when a Task is returned
//     return result;
//
// Not woven: constructors, abstract and compiler-generated methods (lambdas, auto-property accessors),
// methods with pointer or ref-struct parameters, ref returns or stackalloc, and the refiners
// "<Method>Trace" of another method of the type (TraceAttribute calls them while writing a record).
using System.Collections.Generic;
using System.Linq;
using Fody;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Rocks;

/// <summary>
/// Execute imports, once per run, the references the inserted IL needs: Exception, the one- and
/// two-argument MethodBase.GetMethodFromHandle, Task.ContinueWith(Action&lt;Task&gt;,
/// TaskContinuationOptions) and a hand-built Action&lt;Task&gt; constructor. It then visits each
/// class of the module, and a method's own decorator attribute wins over its type's. Find asks
/// Describe only once per attribute full name and caches the answer, null included; Describe looks
/// for the instance hooks up the base-type chain and accepts a type only with a parameterless
/// constructor and Init, OnEntry, OnExit and OnException. Weave turns each ret into a leave to a
/// shared epilogue, first storing any return value in a new local. It then puts the Init/OnEntry
/// prologue ahead of the body, appends a catch of Exception that rethrows, and makes the whole
/// original body the protected range.
/// </summary>
public class ModuleWeaver : BaseModuleWeaver
{
	class Decorator
	{
		public TypeReference Type;
		public MethodReference Ctor, Init, OnEntry, OnExit, OnException, OnTaskContinuation;
	}

	readonly Dictionary<string, Decorator> _Decorators = new Dictionary<string, Decorator>();
	TypeReference _Exception;
	MethodReference _GetMethod, _GetMethodOfType, _ContinueWith, _ActionOfTask;

	public override IEnumerable<string> GetAssembliesForScanning() => new[] { "netstandard", "mscorlib", "System.Runtime" };

	public override void Execute()
	{
		_Exception = ModuleDefinition.ImportReference(FindTypeDefinition("System.Exception"));
		var methodBase = FindTypeDefinition("System.Reflection.MethodBase");
		_GetMethod = Import(methodBase, "GetMethodFromHandle", 1);
		_GetMethodOfType = Import(methodBase, "GetMethodFromHandle", 2);
		var task = FindTypeDefinition("System.Threading.Tasks.Task");
		_ContinueWith = ModuleDefinition.ImportReference(task.Methods.First(m => m.Name == "ContinueWith" && m.Parameters.Count == 2
			&& m.Parameters[0].ParameterType.Name == "Action`1" && m.Parameters[1].ParameterType.Name == "TaskContinuationOptions"));
		var actionOfTask = ModuleDefinition.ImportReference(FindTypeDefinition("System.Action`1")).MakeGenericInstanceType(ModuleDefinition.ImportReference(task));
		_ActionOfTask = new MethodReference(".ctor", TypeSystem.VoidReference, actionOfTask) { HasThis = true };
		_ActionOfTask.Parameters.Add(new ParameterDefinition(TypeSystem.ObjectReference));
		_ActionOfTask.Parameters.Add(new ParameterDefinition(TypeSystem.IntPtrReference));

		foreach (var type in ModuleDefinition.GetTypes().Where(t => t.IsClass && !t.IsValueType && !t.IsInterface).ToList())
		{
			var ofType = Find(type.CustomAttributes);
			foreach (var method in type.Methods.ToList())
			{
				var decorator = Find(method.CustomAttributes) ?? ofType;
				if (decorator != null && CanWeave(type, method))
					Weave(method, decorator);
			}
		}
	}

	MethodReference Import(TypeDefinition type, string name, int parameters) =>
		ModuleDefinition.ImportReference(type.Methods.First(m => m.Name == name && m.Parameters.Count == parameters));

	/// <summary>The decorator among the attributes given, or null.</summary>
	Decorator Find(IEnumerable<CustomAttribute> attributes)
	{
		foreach (var attribute in attributes)
		{
			var key = attribute.AttributeType.FullName;
			if (!_Decorators.TryGetValue(key, out var decorator))
				_Decorators[key] = decorator = Describe(attribute.AttributeType);
			if (decorator != null)
				return decorator;
		}
		return null;
	}

	Decorator Describe(TypeReference attributeType)
	{
		TypeDefinition type;
		try { type = attributeType.Resolve(); }
		catch (AssemblyResolutionException) { return null; }
		MethodReference Method(string name, params string[] parameters)
		{
			for (var t = type; t != null; t = t.BaseType?.Resolve())
			{
				var m = t.Methods.FirstOrDefault(a => a.Name == name && !a.IsStatic
					&& a.Parameters.Select(p => p.ParameterType.FullName).SequenceEqual(parameters));
				if (m != null)
					return ModuleDefinition.ImportReference(m);
			}
			return null;
		}
		var d = new Decorator
		{
			Type = ModuleDefinition.ImportReference(attributeType),
			Ctor = type.Methods.Where(m => m.IsConstructor && !m.IsStatic && !m.HasParameters).Select(ModuleDefinition.ImportReference).FirstOrDefault(),
			Init = Method("Init", "System.Object", "System.Reflection.MethodBase", "System.Object[]"),
			OnEntry = Method("OnEntry"),
			OnExit = Method("OnExit"),
			OnException = Method("OnException", "System.Exception"),
			OnTaskContinuation = Method("OnTaskContinuation", "System.Threading.Tasks.Task"),
		};
		return d.Ctor != null && d.Init != null && d.OnEntry != null && d.OnExit != null && d.OnException != null ? d : null;
	}

	static bool CanWeave(TypeDefinition type, MethodDefinition method) =>
		method.HasBody && !method.IsConstructor && !method.IsAbstract && !method.Name.StartsWith("<")
		&& !method.CustomAttributes.Any(a => a.AttributeType.FullName == "System.Runtime.CompilerServices.CompilerGeneratedAttribute")
		&& !method.ReturnType.IsByReference && method.Parameters.All(p => CanBox(p.ParameterType))
		&& !method.Body.Instructions.Any(i => i.OpCode == OpCodes.Localloc)
		&& !type.Methods.Any(m => m.Name + "Trace" == method.Name);

	static bool CanBox(TypeReference type)
	{
		if (type is ByReferenceType byReference)
			type = byReference.ElementType;
		if (type.IsPointer || type.IsFunctionPointer)
			return false;
		if (type.IsGenericParameter)
			return true;
		var definition = type.Resolve();
		return definition == null || !definition.CustomAttributes.Any(a => a.AttributeType.FullName == "System.Runtime.CompilerServices.IsByRefLikeAttribute");
	}

	static bool NeedsBox(TypeReference type) => type.IsGenericParameter || (type.Resolve()?.IsValueType ?? type.IsValueType);

	static bool IsTask(TypeReference type)
	{
		for (var t = type.IsGenericParameter ? null : type.Resolve(); t != null; t = t.BaseType?.Resolve())
			if (t.FullName == "System.Threading.Tasks.Task")
				return true;
		return false;
	}

	void Weave(MethodDefinition method, Decorator d)
	{
		var body = method.Body;
		body.SimplifyMacros();
		var il = body.Instructions;
		var attribute = new VariableDefinition(d.Type);
		var exception = new VariableDefinition(_Exception);
		var result = method.ReturnType.MetadataType == MetadataType.Void ? null : new VariableDefinition(method.ReturnType);
		body.Variables.Add(attribute);
		body.Variables.Add(exception);
		if (result != null)
			body.Variables.Add(result);
		body.InitLocals = true;

		// The epilogue, reached by leave from each return of the body.
		var exit = Instruction.Create(OpCodes.Ldloc, attribute);
		foreach (var ret in il.Where(i => i.OpCode == OpCodes.Ret).ToList())
		{
			if (result == null)
			{
				ret.OpCode = OpCodes.Leave;
				ret.Operand = exit;
			}
			else
			{
				ret.OpCode = OpCodes.Stloc;
				ret.Operand = result;
				il.Insert(il.IndexOf(ret) + 1, Instruction.Create(OpCodes.Leave, exit));
			}
		}
		var tryStart = il[0];

		var prologue = new List<Instruction>
		{
			Instruction.Create(OpCodes.Newobj, d.Ctor),
			Instruction.Create(OpCodes.Stloc, attribute),
			Instruction.Create(OpCodes.Ldloc, attribute),
			method.IsStatic ? Instruction.Create(OpCodes.Ldnull) : Instruction.Create(OpCodes.Ldarg_0),
		};
		var type = method.DeclaringType;
		if (type.HasGenericParameters)
		{
			// The method as seen from its own instance of a generic type: GetMethodFromHandle needs both handles.
			var self = new GenericInstanceType(type);
			foreach (var parameter in type.GenericParameters)
				self.GenericArguments.Add(parameter);
			var reference = new MethodReference(method.Name, method.ReturnType, self)
				{ HasThis = method.HasThis, ExplicitThis = method.ExplicitThis, CallingConvention = method.CallingConvention };
			foreach (var parameter in method.Parameters)
				reference.Parameters.Add(new ParameterDefinition(parameter.ParameterType));
			foreach (var parameter in method.GenericParameters)
				reference.GenericParameters.Add(new GenericParameter(parameter.Name, reference));
			prologue.Add(Instruction.Create(OpCodes.Ldtoken, reference));
			prologue.Add(Instruction.Create(OpCodes.Ldtoken, self));
			prologue.Add(Instruction.Create(OpCodes.Call, _GetMethodOfType));
		}
		else
		{
			prologue.Add(Instruction.Create(OpCodes.Ldtoken, method));
			prologue.Add(Instruction.Create(OpCodes.Call, _GetMethod));
		}
		prologue.Add(Instruction.Create(OpCodes.Ldc_I4, method.Parameters.Count));
		prologue.Add(Instruction.Create(OpCodes.Newarr, TypeSystem.ObjectReference));
		foreach (var parameter in method.Parameters)
		{
			prologue.Add(Instruction.Create(OpCodes.Dup));
			prologue.Add(Instruction.Create(OpCodes.Ldc_I4, parameter.Index));
			prologue.Add(Instruction.Create(OpCodes.Ldarg, parameter));
			var parameterType = parameter.ParameterType;
			if (parameterType is ByReferenceType byReference)
			{
				parameterType = byReference.ElementType;
				prologue.Add(Instruction.Create(OpCodes.Ldobj, parameterType));
			}
			if (NeedsBox(parameterType))
				prologue.Add(Instruction.Create(OpCodes.Box, parameterType));
			prologue.Add(Instruction.Create(OpCodes.Stelem_Ref));
		}
		prologue.Add(Instruction.Create(OpCodes.Callvirt, d.Init));
		prologue.Add(Instruction.Create(OpCodes.Ldloc, attribute));
		prologue.Add(Instruction.Create(OpCodes.Callvirt, d.OnEntry));
		for (var i = 0; i < prologue.Count; i++)
			il.Insert(i, prologue[i]);

		// catch (Exception e) { attribute.OnException(e); throw; }
		var handler = Instruction.Create(OpCodes.Stloc, exception);
		il.Add(handler);
		il.Add(Instruction.Create(OpCodes.Ldloc, attribute));
		il.Add(Instruction.Create(OpCodes.Ldloc, exception));
		il.Add(Instruction.Create(OpCodes.Callvirt, d.OnException));
		il.Add(Instruction.Create(OpCodes.Rethrow));

		il.Add(exit);
		il.Add(Instruction.Create(OpCodes.Callvirt, d.OnExit));
		if (result != null && d.OnTaskContinuation != null && IsTask(method.ReturnType))
		{
			var done = Instruction.Create(OpCodes.Ldloc, result);
			il.Add(Instruction.Create(OpCodes.Ldloc, result));
			il.Add(Instruction.Create(OpCodes.Brfalse, done));
			il.Add(Instruction.Create(OpCodes.Ldloc, result));
			il.Add(Instruction.Create(OpCodes.Ldloc, attribute));
			il.Add(Instruction.Create(OpCodes.Ldftn, d.OnTaskContinuation));
			il.Add(Instruction.Create(OpCodes.Newobj, _ActionOfTask));
			il.Add(Instruction.Create(OpCodes.Ldc_I4, (int)System.Threading.Tasks.TaskContinuationOptions.ExecuteSynchronously));
			il.Add(Instruction.Create(OpCodes.Callvirt, _ContinueWith));
			il.Add(Instruction.Create(OpCodes.Pop));
			il.Add(done);
		}
		else if (result != null)
			il.Add(Instruction.Create(OpCodes.Ldloc, result));
		il.Add(Instruction.Create(OpCodes.Ret));

		body.ExceptionHandlers.Add(new ExceptionHandler(ExceptionHandlerType.Catch)
		{
			CatchType = _Exception,
			TryStart = tryStart,
			TryEnd = handler,
			HandlerStart = handler,
			HandlerEnd = exit,
		});
		body.OptimizeMacros();
	}
}
