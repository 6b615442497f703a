using System;

namespace Ragtime
{
	/// <summary>
	/// The program id a unit assembly was built for (_project.cs).
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	public sealed class ProgramAttribute : Attribute
	{
		public ProgramAttribute(string id) => Id = new Guid(id);

		public Guid Id { get; }
	}
}
