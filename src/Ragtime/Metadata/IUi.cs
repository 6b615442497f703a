/*
 * Exposes caption, plural caption and icon strings for an object's UI.
 */
namespace Ragtime.Metadata
{
    public interface IUi
    {
        string Caption       { get; }
        string CaptionPlural { get; }
        string Icon          { get; }
    }
}
