/*
 * Collects C# source fragments and the argument values bound to them, then wraps them in a
 * generated namespace, static class and method, compiles them through a CSharpCompiler and returns
 * the compiled method. Fragments may hold "@0", "@1"… placeholders, which are swapped for
 * generated parameter names, and "@_", which stands for the lambda parameter. A subclass calls
 * EmitPreamble, writes its own method header, calls EmitMethodParameters, appends the body from
 * Text, calls EmitPostamble and then calls Compile. Compiled methods go into a static cache shared
 * by every builder, keyed by the source hash and the method name.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Ragtime.Dynamic
{
    public abstract class DynamicBuilder
    {
        public DynamicBuilder(string purpose)
        {
			_Purpose = purpose;
        }

		private string _Purpose;
		private CSharpCompiler _Compiler;
		/// <summary>
		/// The compiler is created on first access with the purpose string, and every Emit method
		/// writes into this one instance, so the source builds up across calls.
		/// </summary>
		protected CSharpCompiler Compiler
		{
			get
			{
				if (_Compiler == null)
					_Compiler = new CSharpCompiler(_Purpose);
				return _Compiler;
			}
		}

		private readonly StringBuilder _Text = new StringBuilder();
		public bool IsEmpty => _Text.Length == 0;
		protected class Parameter
		{
			public string Name;
			public Type Type;
			public object Value;
		}
		private readonly List<Parameter> _Parameters = new List<Parameter>();
		protected IReadOnlyList<Parameter> Parameters => _Parameters;

		protected string This = "_";
		protected string Text => _Text.ToString().Replace("@_", This);

		public int Length => _Text.Length;

		private List<string> __Using = new List<string>();
		public void _Using(string name)
		{
			__Using.Add(name);
		}
		public void _Append(string value)
			=> _Text.Append(value);
		public void _AppendLine(string value)
			=> _Text.AppendLine(value);

		public void _Append(string value, Type paramType, object paramValue)
		{
			if (paramType == null && paramValue == null)
				_Append(value);
			else
				_Append(value, new[] { paramType }, new[] { paramValue });
		}

		public void _AppendLine(string value, Type paramType, object paramValue)
		{
			if (paramType == null && paramValue == null)
				_AppendLine(value);
			else
				_AppendLine(value, new[] { paramType }, new[] { paramValue });
		}

		public void _Append(string value, Type[] paramTypes, object[] paramValues)
		{
			for (int i = (paramValues?.Length ?? 0) - 1; i >= 0; i--)
				value = value.Replace("@" + i, AddParameter(paramTypes?[i], paramValues?[i]));
			_Text.Append(value);
		}

		public void _AppendLine(string value, Type[] paramTypes, object[] paramValues)
		{ 
			for(int i = (paramValues?.Length ?? 0) - 1; i >= 0; i--)
				value = value.Replace("@" + i, AddParameter(paramTypes?[i], paramValues?[i]));
			_Text.AppendLine(value);
		}

		/// <summary>
		/// The name comes from the current count, so it is unique within this builder. When no type
		/// is given, the value's runtime type is used.
		/// </summary>
		public string AddParameter(Type type, object value)
		{
			var param = new Parameter
			{
				Name = "_" + _Parameters.Count + "_",
				Type = type ?? value?.GetType(),
				Value = value
			};
			_Parameters.Add(param);
			return param.Name;
		}

		protected void EmitPreamble()
		{
			EmitNamespaceBegin();
			EmitUsing();
			EmitClassBegin();
		}
		protected void EmitPostamble()
		{
			EmitClassEnd();
			EmitNamespaceEnd();
		}

		protected void EmitNamespaceBegin()
		{
			Compiler.AppendLine("namespace _Namespace {");
		}
		protected void EmitNamespaceEnd()
		{
			Compiler.AppendLine("}");
		}

		protected void EmitUsing()
		{
			Compiler.AppendLine("using System;");
			Compiler.AppendLine("using System.Linq;");
			Compiler.AppendLine("using System.Linq.Expressions;");
			Compiler.AppendLine("using System.Collections.Generic;");
			foreach(var name in __Using)
				Compiler.AppendLine("using " + name + ";");
		}

		protected void EmitClassBegin()
		{
			Compiler.AppendLine("public static class _Class {");
		}
		protected void EmitClassEnd()
		{
			Compiler.AppendLine("}");
		}

		/// <summary>
		/// Declarations are written in the order the parameters were added, which is the order
		/// their values are passed when the compiled method is invoked.
		/// </summary>
		protected void EmitMethodParameters()
		{ 
			var parameters = new List<string>();
			for (int i = 0; i < _Parameters.Count; i++)
			{
				var parameter = _Parameters[i];
				parameters.Add(TypeName(parameter.Type) + " " + parameter.Name);
			}
			Compiler.AppendLine(Utils.Join(parameters, ", "));
		}

		/// <summary>
		/// On a cache hit with the same code hash and method name, the compile step is skipped and
		/// the stored MethodInfo is returned.
		/// </summary>
		protected System.Reflection.MethodInfo Compile(string methodName = "_Method")
		{
			return _Cache.GetOrAdd(new CacheKey { Code = Compiler.CodeHash, Method = methodName }, (key) =>
				Compiler.Compile(true)
					.GetType("_Namespace._Class")
					.GetMethod(methodName));
		}

		struct CacheKey
		{
			public Guid Code;
			public string Method;
		}
		/// <summary>
		/// The cache is static, so any builders that produce identical source share one compiled
		/// method.
		/// </summary>
		private static ConcurrentDictionary<CacheKey, MethodInfo> _Cache = new ConcurrentDictionary<CacheKey, MethodInfo>();


		/// <summary>
		/// Turns a reflection type into C# syntax: '+' between nested types becomes '.', and for
		/// generics everything from the backtick on is replaced by the recursively named arguments,
		/// so List&lt;int&gt; becomes "System.Collections.Generic.List&lt;System.Int32&gt;".
		/// </summary>
		public static string TypeName(Type type)
		{
			var result = type.FullName.Replace('+', '.');
			if (type.IsGenericType)
			{
				var arguments = type.GetGenericArguments();
				result = result.Substring(0, result.IndexOf("`")) + "<" + Utils.Join(arguments.Select(TypeName), ", ") + ">";
			}
			return result;
		}
		
	}
}
