/*
 * Hierarchy fields for an entity, plus a generic variant that adds a typed Parent object.
 */
using System;

namespace Ragtime.Data
{
	public interface IHasHierarchy
	{
		Guid Ref { get; set; }
		Guid ParentRef { get; set; }
		bool IsFolder { get; set; }
		bool CanHaveChildren { get; set; }
	}

  public interface IHasHierarchy<T> : IHasHierarchy
  {
    T Parent { get; set; }
  }
}
