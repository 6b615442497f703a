/*
 * Creates a new Assignment paired with a fresh trait of type T. The assignment's Type is set to
 * the catalogue metadata Id registered for T.
 */
using System;
using Ragtime.Assignments;

namespace Ragtime.Assignments
{
  public static class Service
  {
    public static (Assignment assignment, T trait) Create<T>() where T: Ragtime.RefObject.ITrait, IAssignment, new()
    {
      Assignment assignment = new Assignment();
      assignment.Type = Metadata.Cataloque.GetItem<Ragtime.Metadata.IMetadataObject>(typeof(T), true).Id;
      T trait = new T();
      assignment.SetTrait(trait);
      return (assignment, trait);
    }
  }
}
