/*
 * Holds page-HTML callbacks registered by outside providers in a shared thread-safe bag. The
 * provider service is active once any callback exists. For a page id, it asks the callbacks in
 * turn and returns the first non-empty HTML, or null when none answers.
 */
using Microsoft.Extensions.Primitives;
using System;
using System.Collections.Concurrent;
using Ragtime.Data;
using Ragtime.Jobs;

namespace Ragtime.Doc
{
    //
    // Сведения об открытой странице у внешних провайдеров
    //

    public static class PageInfo
    {
        //
        // Регистрация провайдера
        //

        public static void RegisterProvider(Func<string, string> value)
        {
            // Null callbacks are dropped here, so GetHtml can invoke every entry without checking.
            if (value != null)
                _Providers.Add(value);
        }

        static ConcurrentBag<Func<string, string>> _Providers = new ConcurrentBag<Func<string, string>>();

        //
        // Сервис
        //

        public class Provider : IPageInfoProvider
        {
            public bool Active => PageInfo._Providers.Count > 0;

            public string GetHtml(string pageId)
            {
                // ConcurrentBag has no fixed enumeration order, so when several callbacks answer
                // one page, registration order does not decide which wins.
                foreach (var func in PageInfo._Providers)
                {
                    string html = func.Invoke(pageId);
                    if (!string.IsNullOrEmpty(html))
                        return html;
                }
                return null;
            }
        }
    }
}
