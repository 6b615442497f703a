/*
 * Exposes the summary and remarks text of a metadata object's documentation.
 */
namespace Ragtime.Metadata
{
    public interface IDocumentationBase
    {
        string Summary { get; }

        string Remarks { get; }
    }
}
