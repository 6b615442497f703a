/*
 * Exposes the caption of a metadata object's UI part.
 */
namespace Ragtime.Metadata
{
    public interface IMetadataUiBase
    {
        string Caption { get; }
    }
}
