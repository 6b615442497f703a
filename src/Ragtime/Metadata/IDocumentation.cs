namespace Ragtime.Metadata
{
  /// <summary>
  /// Documentation of a full metadata object (<see cref="Documentation"/>); its texts come from
  /// <see cref="IDocumentationBase"/>, which a header stub also gives.
  /// </summary>
  public interface IDocumentation : IDocumentationBase
  {
  }
}
