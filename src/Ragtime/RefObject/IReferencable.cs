using System;
using System.Reflection.Emit;
using LinqToDB.Mapping;

namespace Ragtime.RefObject
{
	/// <summary>
	/// Carries no column attributes: linq2db hands an interface's mapping on to every implementor,
	/// and traits compute Ref, FamilyRef and Presentation instead of storing them.
	/// </summary>
	public interface IReferencable
	{
		Guid Ref { get; set; }
		Guid TypeId { get; }
		Guid FamilyRef { get; set; }
		string Presentation { get; set; }

	}
}
