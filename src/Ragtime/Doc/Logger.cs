/*
 * Implements the page-view logger by building that journal entry and writing it lazily.
 */
namespace Ragtime.Doc
{
    public class Logger : ILogger
    {
        public void PageFetched(string pageId, string pageTitle, string providerId, bool success) => Log.PageFetched(pageId, pageTitle, providerId, success).WriteLazy();
    }
}
