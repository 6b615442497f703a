using System;
using System.Reflection.Emit;
using LinqToDB.Mapping;

namespace Ragtime.RefObject
{
	/// <summary>
	/// All referencable objects share this one mapped table name.
	/// </summary>
	[Table(Name = "Ragtime_RefObject_Referencable")]
	public interface IReferencable
	{
		[Column] Guid Ref { get; set; }
		[Column] Guid TypeId { get; }
		[Column] Guid FamilyRef { get; set; }
		[Column] string Presentation { get; set; }

	}
}
