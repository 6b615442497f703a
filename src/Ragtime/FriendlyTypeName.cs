using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ragtime
{
	/// <summary>
	/// Names of runtime types written the way the source-analysis CodeInfo names them, so that
	/// TypeInfo answers the same for a Type as for a CodeInfo type.
	/// Get: C# full name, e.g. "System.Collections.Generic.List&lt;System.String&gt;", "System.Int32?",
	/// "A.B.Outer.Inner", "System.Byte[]".
	/// GetInternal: reflection-style name of the type or its generic definition, e.g.
	/// "System.Collections.Generic.List`1", "A.B.Outer+Inner".
	/// GetBrief: like Get, with C# keywords for built-in types, e.g.
	/// "System.Collections.Generic.List&lt;string&gt;", "int?".
	/// </summary>
	public static class FriendlyTypeName
	{
		static readonly ConcurrentDictionary<Type, string> _Full = new ConcurrentDictionary<Type, string>();
		static readonly ConcurrentDictionary<Type, string> _Brief = new ConcurrentDictionary<Type, string>();

		static readonly Dictionary<Type, string> _Keywords = new Dictionary<Type, string>
		{
			{ typeof(bool), "bool" },
			{ typeof(byte), "byte" },
			{ typeof(sbyte), "sbyte" },
			{ typeof(char), "char" },
			{ typeof(short), "short" },
			{ typeof(ushort), "ushort" },
			{ typeof(int), "int" },
			{ typeof(uint), "uint" },
			{ typeof(long), "long" },
			{ typeof(ulong), "ulong" },
			{ typeof(float), "float" },
			{ typeof(double), "double" },
			{ typeof(decimal), "decimal" },
			{ typeof(string), "string" },
			{ typeof(object), "object" },
			{ typeof(void), "void" },
		};

		public static string Get(Type type) =>
			type == null ? null : _Full.GetOrAdd(type, t => Build(t, false));

		public static string GetBrief(Type type) =>
			type == null ? null : _Brief.GetOrAdd(type, t => Build(t, true));

		public static string GetInternal(Type type)
		{
			if (type == null)
				return null;

			if (type.IsGenericType && !type.IsGenericTypeDefinition)
				type = type.GetGenericTypeDefinition();

			return type.FullName ?? type.Name;
		}

		static string Build(Type type, bool brief)
		{
			if (brief && _Keywords.TryGetValue(type, out var keyword))
				return keyword;

			if (type.IsGenericParameter)
				return type.Name;

			if (type.IsArray)
				return Build(type.GetElementType(), brief) + "[" + new string(',', type.GetArrayRank() - 1) + "]";

			if (type.IsByRef || type.IsPointer)
				return Build(type.GetElementType(), brief) + (type.IsPointer ? "*" : "");

			var nullable = Nullable.GetUnderlyingType(type);
			if (nullable != null)
				return Build(nullable, brief) + "?";

			// Generic arguments of a nested type belong partly to its declaring types:
			// Outer<T>.Inner<U> carries [T, U] on Inner.
			var arguments = type.IsGenericType ? type.GetGenericArguments() : Type.EmptyTypes;
			var chain = new List<Type>();
			for (var t = type; t != null; t = t.IsNested ? t.DeclaringType : null)
				chain.Insert(0, t);

			var result = new StringBuilder();
			if (!string.IsNullOrEmpty(type.Namespace))
				result.Append(type.Namespace).Append('.');

			var used = 0;
			for (var i = 0; i < chain.Count; i++)
			{
				var t = chain[i];
				if (i > 0)
					result.Append('.');

				var name = t.Name;
				var tick = name.IndexOf('`');
				if (tick >= 0)
					name = name.Substring(0, tick);
				result.Append(name);

				var count = t.IsGenericType ? t.GetGenericArguments().Length - used : 0;
				if (count > 0 && used + count <= arguments.Length)
				{
					result.Append('<');
					result.Append(string.Join(", ", arguments.Skip(used).Take(count).Select(a => Build(a, brief))));
					result.Append('>');
					used += count;
				}
			}

			return result.ToString();
		}
	}
}
