/*
 * Treats the appended text as the body of a static method returning TResult, then compiles it and
 * invokes it with the bound parameter values. The generic subclass fixes TResult when the object
 * is created.
 */
using System.Linq;

namespace Ragtime.Dynamic
{
	public class DynamicFunction : DynamicBuilder
	{
		public DynamicFunction(string purpose)
			: base(purpose)
		{

		}

		protected bool _Generated;
		public TResult Invoke<TResult>()
		{
			this.Generate<TResult>();
			return (TResult)Compile("_Method").Invoke(null, Parameters.Select(a => a.Value).ToArray());
		}

		/// <summary>
		/// The text must be full statements, including a return. The source is written only once
		/// per instance, so later appends or a different TResult do not change it.
		/// </summary>
		private void Generate<TResult>()
		{
			if (_Generated) return;
			EmitPreamble();
			Compiler.AppendLine("public static " + TypeName(typeof(TResult)) + " _Method(");
			EmitMethodParameters();
			Compiler.AppendLine(") {");
			Compiler.AppendLine(Text.ToString());
			Compiler.AppendLine("}");
			EmitPostamble();

			_Generated = true;
		}

	}

	public class DynamicFunction<TResult> : DynamicFunction
	{
		public DynamicFunction(string purpose)
			: base(purpose)
		{

		}
		public TResult Invoke()
			=> this.Invoke<TResult>();
	}
}
