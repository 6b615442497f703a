/*
 * Two flags about a property value: whether it is explicit and whether it is assigned.
 */
namespace Ragtime.Metadata
{
  public interface IPropertyInfo
  {
    bool Explicit { get; }
    bool Assigned { get; }
  }
}
