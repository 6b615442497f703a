/*
 * Treats the appended text as a boolean expression over the lambda parameter. Generate writes two
 * methods with the same parameters and body into one source: _Expression returns an expression
 * tree and _Func returns a delegate. Either accessor compiles that source and invokes the chosen
 * method with the bound values. The generic subclass fixes T.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Ragtime.Dynamic
{
	public class DynamicPredicate : DynamicBuilder
	{
		public DynamicPredicate()
			: base("DynamicPredicate")
		{
		}

		public DynamicPredicate(string text)
			: base("DynamicPredicate")
		{
			_Append(text);
		}

		public DynamicPredicate(string text, Type type, object value)
			: base("DynamicPredicate")
		{
			_Append(text, type, value);
		}

		bool _Generated;
		/// <summary>
		/// The source is built only on the first call, using that call's T. A later call with a
		/// different T reuses the same source, and the as cast then yields null.
		/// </summary>
		private void Generate<T>()
		{
			if (_Generated) return;
			EmitPreamble();
			Compiler.AppendLine("public static Expression<Func<" + TypeName(typeof(T)) + ", bool>> _Expression(");
			EmitMethodParameters();
			Compiler.AppendLine(") {");
			Compiler.AppendLine("return " + This + " => " + Text + ";");
			Compiler.AppendLine("}");

			Compiler.AppendLine("public static Func<" + TypeName(typeof(T)) + ", bool> _Func(");
			EmitMethodParameters();
			Compiler.AppendLine(") {");
			Compiler.AppendLine("return " + This + " => " + Text + ";");
			Compiler.AppendLine("}");

			EmitPostamble();
			_Generated = true;
		}

		public Expression<Func<T, bool>> Expression<T>()
		{
			this.Generate<T>();
			// Bound values are passed by position in the order they were added, which matches the
			// parameter list written by EmitMethodParameters.
			return Compile("_Expression").Invoke(null, Parameters.Select(a => a.Value).ToArray()) as Expression<Func<T, bool>>;
		}


		public Func<T, bool> Func<T>()
		{
			this.Generate<T>();
			return Compile("_Func").Invoke(null, Parameters.Select(a => a.Value).ToArray()) as Func<T, bool>;
		}
	}

	public class DynamicPredicate<T> : DynamicPredicate
	{
		public DynamicPredicate() : base() { }
		public DynamicPredicate(string text) : base(text) { }
		public DynamicPredicate(string text, Type type, object value) : base(text, type, value) { }
		public Expression<Func<T, bool>> Expression()
			=> this.Expression<T>();
		public Func<T, bool> Func()
			=> this.Func<T>();
	}
}
