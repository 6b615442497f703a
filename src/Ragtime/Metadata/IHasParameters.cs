/*
 * Marks items that carry a Parameter.Collection of parameters.
 */
namespace Ragtime.Metadata
{
  public interface IHasParameters
  {
    Parameter.Collection Parameters { get; }
  }
}
