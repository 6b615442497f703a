/*
 * Marks metadata items that expose a string Name.
 */
namespace Ragtime.Metadata
{
  public interface IHasName
  {
    string Name { get; }
  }
}
