/*
 * Treats the appended text as a projection from the lambda parameter to a result. Generate writes
 * _Expression, which returns an expression tree, and _Func, which returns a delegate, both from
 * one body and one parameter list. Either accessor compiles the shared source and invokes its
 * method with the bound values. The generic subclass fixes From and To.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Ragtime.Dynamic
{
	public class DynamicSelector : DynamicBuilder
	{
		public DynamicSelector()
			: base("DynamicSelector")
		{
		}

		public DynamicSelector(string text)
			: base("DynamicSelector")
		{
			_Append(text);
		}

		public DynamicSelector(string text, Type type, object value)
			: base("DynamicSelector")
		{
			_Append(text, type, value);
		}

		bool _Generated;
		/// <summary>
		/// The source is written once per instance, using the first From and To requested. Calls
		/// with other types reuse that source, and the as cast then yields null.
		/// </summary>
		private void Generate<From, To>()
		{
			if (_Generated) return;
			EmitPreamble();
			Compiler.AppendLine("public static Expression<Func<" + TypeName(typeof(From)) + ", " + TypeName(typeof(To)) + ">> _Expression(");
			EmitMethodParameters();
			Compiler.AppendLine(") {");
			Compiler.AppendLine("return " + This + " => " + Text + ";");
			Compiler.AppendLine("}");

			Compiler.AppendLine("public static Func<" + TypeName(typeof(From)) + ", " + TypeName(typeof(To)) + "> _Func(");
			EmitMethodParameters();
			Compiler.AppendLine(") {");
			Compiler.AppendLine("return " + This + " => " + Text + ";");
			Compiler.AppendLine("}");

			EmitPostamble();
			_Generated = true;
		}

		/// <summary>
		/// Compile reuses the cached method when this source was already compiled, so asking for
		/// both the expression and the delegate compiles only once.
		/// </summary>
		public Expression<Func<T, M>> Expression<T, M>()
		{
			this.Generate<T, M>();
			return Compile("_Expression").Invoke(null, Parameters.Select(a => a.Value).ToArray()) as Expression<Func<T, M>>;
		}


		public Func<T, M> Func<T, M>()
		{
			this.Generate<T, M>();
			return Compile("_Func").Invoke(null, Parameters.Select(a => a.Value).ToArray()) as Func<T, M>;
		}
	}

	public class DynamicSelector<From, To> : DynamicSelector
	{
		public DynamicSelector() : base() { }
		public DynamicSelector(string text) : base(text) { }
		public DynamicSelector(string text, Type type, object value) : base(text, type, value) { }
		public Expression<Func<From, To>> Expression()
			=> this.Expression<From, To>();
		public Func<From, To> Func()
			=> this.Func<From, To>();
	}
}
