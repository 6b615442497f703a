/*
 * Lets an item have its Ragtime.TypeInfo assigned through SetType.
 */
namespace Ragtime.Metadata
{
  public interface IHasType
  {
    void SetType(Ragtime.TypeInfo value);
  }
}
