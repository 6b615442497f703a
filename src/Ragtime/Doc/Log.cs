/*
 * Builds the journal entry for a help-page view. The operation and description texts differ only
 * by whether the fetch succeeded. The page title becomes the shown object, and the page and
 * provider ids go into the type text. The entry is kept for years and returned unwritten.
 */
using Ragtime.Data;

namespace Ragtime.Doc
{
    // Журнал

    public static class Log
    {
        public const string OpPageFetchedSuccess = "Справочная система: страница просмотрена: успешно";
        public const string OpPageFetchedFail    = "Справочная система: страница просмотрена: ошибка";

        public static Ragtime.Log PageFetched(string pageId, string pageTitle, string providerId, bool success)
        {
            var log = new Ragtime.Log
            {
                Op                 = success ? OpPageFetchedSuccess : OpPageFetchedFail
                ,
                Description        = $"Страница просмотрена: {(success ? "успешно" : "ошибка")}"
                ,
                LongDescription    = $"Страница просмотрена: {(success ? "успешно" : "ошибка")}"
                ,
                ObjectPresentation = pageTitle
                ,
                TypePresentation   = $"PageId: {pageId}; Provider: {providerId}"
                ,
                TimeToLive         = Ragtime.Log.Lifetime.Years
            };
            return log;
        }
    }
}
