/*
 * Gathers all registered content providers behind one singleton. For a keyed lookup it tries the
 * providers in registration order and remembers, in a static cache with a 15-minute sliding
 * expiry, which provider first reported success, so later calls with that key go straight to it.
 * Page, content, attachment and path lookups share the key "ProviderForPage(id)". Every result
 * passes through the security provider, which hides content from forbidden books and limits
 * editing. Providers and the security provider are resolved lazily from Services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Caching.Memory;
using Lucene.Net.Index;

namespace Ragtime.Doc.Server
{
    public class Server
    {
        public static readonly Server Default = new Server();

        /// <summary>
        /// Static, so every Server instance shares it; it maps lookup keys to the IProvider that
        /// answered them.
        /// </summary>
        private static readonly IMemoryCache _Cache =
            new Microsoft.Extensions.Caching.Memory.MemoryCache(new MemoryCacheOptions());

        private IReadOnlyList<IProvider> _Providers;
        private ISecurityProvider _SecurityProvider;

        public AppInfoDto GetAppInfo()
        {
            var appConfig = Application.Config.Get();
            var docConfig = Config.Get();
            var hasExtraPageInfo = Services.Get<IPageInfoProvider>(false) != null;
            // Becomes true as soon as any book from any provider is editable; the loop stops at
            // the first one.
            var canEdit = false;
            foreach (var book in GetAllBooks())
            {
                if (this.SecurityProvider.IsBookEditable(book))
                {
                    canEdit = true;
                    break;
                }
            }
            return new AppInfoDto()
            {
                Title = Utils.OneOf(docConfig.Title, appConfig.Title),
                Icon = Utils.OneOf(docConfig.Icon, appConfig.Icon),
                Logo = Utils.OneOf(docConfig.Logo, appConfig.Logo),
                ExtraPageInfo = hasExtraPageInfo,
                CanEdit = canEdit,
            };
        }

        public PageDto FetchPage(string pageId, bool editorMode)
        {
            var pageDto = default(PageDto);
            var providerId = default(string);
            var success = true;
            // A blank or null id returns an empty page without consulting any provider and is
            // still logged as a success.
            if (string.IsNullOrWhiteSpace(pageId))
            {
                pageDto = new PageDto
                {
                    Id = "",
                    Title = "",
                    Content = "",
                };
            }
            else
            {
                pageDto = CallProvider(p => p.GetPage(pageId, editorMode), "ProviderForPage(" + pageId + ")");
                // Null means no provider reported success, or the cached provider returned no
                // page.
                if (pageDto == null)
                {
                    pageDto = new PageDto()
                    {
                        Id = "$error",
                        Title = "Ошибка",
                        Content = "Страница не найдена",
                    };
                    success = false;
                }
                else if (!this.SecurityProvider.IsBookPermitted(pageDto.Book))
                {
                    // A forbidden page keeps its id and title, but its text is replaced and every
                    // linked collection is cleared.
                    pageDto.Isolate = false;
                    pageDto.Content = "Доступ к странице закрыт системой безопасности";
                    pageDto.Attachments = null;
                    pageDto.Links = null;
                    pageDto.Properties = null;
                    pageDto.TableOfContents = null;
                }
            }
            // Logging runs for every outcome, including blank ids and pages that were not found.
            Services.Get<ILogger>(false)?.PageFetched(
                pageId: pageId, pageTitle: pageDto.Title, providerId: providerId, success: success);
            return pageDto;
        }

        public PageContent GetPageContent(string pageId, bool editorMode)
        {
            // The permission check fetches the page through the same cached dispatch; an unknown
            // or forbidden page yields null, which Handler turns into an exception.
            if (!IsPagePermitted(pageId, editorMode))
                return null;
            return CallProvider(p => p.GetPageContent(pageId, editorMode), "ProviderForPage(" + pageId + ")");
        }

        public string FetchPageInfo(string pageId) =>
            Services.Get<IPageInfoProvider>(false)?.GetHtml(pageId);

        public HierarchyDto FetchHierarchy(string hierarchyId, bool editorMode)
        {
            return CallProvider(p =>
            {
                // ProviderId records which provider answered. Editable can only be lowered: true
                // is replaced by the security answer, and false stays false. A forbidden book
                // keeps its metadata but gets an empty tree.
                var result = p.GetHierarchy(hierarchyId, editorMode);
                if (result.success && result.value != null)
                {
                    result.value.ProviderId = p.Id;
                    if (result.value.Editable)
                        result.value.Editable = this.SecurityProvider.IsBookEditable(result.value.Book);
                    if (!this.SecurityProvider.IsBookPermitted(result.value.Book))
                        result.value.Tree = new Tree<PageLinkDto>[0];
                }
                return result;
            }, "ProviderForHierarchy(" + hierarchyId + ")");
        }

        public PageLinkDto[] FetchMainMenu(string[] books, bool editorMode)
        {
            // Null means every book of every provider. The permission filter is re-run for each
            // provider.
            if (books == null)
                books = this.GetAllBooks();
            var list = new List<PageLinkDto>();
            foreach (var provider in Providers)
                list.AddRange(
                    provider.GetMainMenu(books.Where(book => this.SecurityProvider.IsBookPermitted(book)).ToArray(), editorMode: editorMode));
            // OrderBy is stable, so items with equal Order keep their provider order.
            var result = list.OrderBy(e => e.Order).ToArray();
            return result;
        }

        public (Image image, byte[] bytes) GetImage(string imageId)
        {
            var result = CallProvider(p => p.GetImage(imageId), "ProviderForImage(" + imageId + ")");
            // When no provider succeeds, the result is the default tuple, so image is null.
            if (result.image == null)
                throw new ApplicationError("Картинка не найдена: " + imageId);
            return result;
        }

        public SearchResultDto Search(string searchString, string[] books, int start, int count)
        {
            var permittedBooks = new HashSet<string>();
            var readerList = new List<IndexReader>();
            foreach (var provider in Providers)
            {
                var reader = provider.GetIndex();
                if (reader != null)
                    readerList.Add(reader);
                // The HashSet removes duplicates when several providers report the same book.
                foreach (var book in provider.GetBooks().Where(book => this.SecurityProvider.IsBookPermitted(book)))
                    permittedBooks.Add(book);
            }
            // Requested books are intersected with the permitted ones, so books {"a","x"} with
            // permitted {"a","b"} give {"a"}; null searches every permitted book. The Where stays
            // lazy until Searcher enumerates it.
            var filteredBooks = (books == null ? 
                permittedBooks : 
                books.Where(book => permittedBooks.Contains(book)));
            var searcher = new Searcher(this, readerList.ToArray(), filteredBooks);
            var result = searcher.Search(searchString, start, count);
            return result;
        }

        public byte[] GetAttachment(string pageId, string name, bool editorMode)
        {
            // Forbidden and missing attachments give the same message, so callers cannot tell them
            // apart.
            if (!IsPagePermitted(pageId, editorMode))
                throw new ApplicationError("Вложение не найдено: " + name);
            var result = CallProvider(p => p.GetAttachment(pageId, name, editorMode), "ProviderForPage(" + pageId + ")");
            if (result == null)
                throw new ApplicationError("Вложение не найдено: " + name);
            return result;
        }

        public PageLinkDto[] GetPagePath(string pageId, bool editorMode)
        {
            var result = CallProvider(p => p.GetPagePath(pageId, editorMode), "ProviderForPage(" + pageId + ")");
            // Null when no provider succeeds; in that case the path is an empty array.
            if (result == null)
                return new PageLinkDto[0];
            return result.Select(e => new PageLinkDto
            {
                Id = e.Item1,
                Presentation = e.Item2,
            }).ToArray();
        }

        #region Private

        /// <summary>
        /// On a cache hit, the cached provider's value is returned even if its success flag is now
        /// false, and no other provider is tried. On a miss, providers are tried in order, and the
        /// first success is cached and its value returned, even if that value is null. With no
        /// success, the result is default(T).
        /// </summary>
        private T CallProvider<T>(Func<IProvider, (bool success, T value)> action, string cacheKey)
        {
            var provider = CacheGet<IProvider>(cacheKey);
            if (provider != null)
                return (action(provider).value);
            foreach (var prov in Providers)
            {
                var result = action(prov);
                if (result.success)
                {
                    CacheSet(cacheKey, prov);
                    return result.value;
                }
            }
            return default(T);
        }

        void CallProvider(Func<IProvider, bool> action, string cacheKey)
        {
            var provider = CacheGet<IProvider>(cacheKey);
            if (provider != null)
                action(provider);
            else
            {
                foreach (var prov in Providers)
                {
                    var success = action(prov);
                    if (success)
                        CacheSet(cacheKey, prov);
                }
            }
        }

        private bool IsPagePermitted(string pageId, bool editorMode)
        {
            // The page is fetched only for its Book; it also fills the shared page-key cache.
            var page = CallProvider(p => p.GetPage(pageId, editorMode), "ProviderForPage(" + pageId + ")");
            return page != null && this.SecurityProvider.IsBookPermitted(page.Book);
        }

        private string[] GetAllBooks()
        {
            var list = new List<string>();
            foreach (var provider in Providers)
                list.AddRange(provider.GetBooks());
            return list.ToArray();
        }

        private IEnumerable<IProvider> Providers =>
            Utils.Cached(ref _Providers, () => Services.GetList<IProvider>());
        /// <summary>
        /// When no ISecurityProvider is registered, a DebyNothing instance is used.
        /// </summary>
        private ISecurityProvider SecurityProvider =>
            Utils.Cached(ref _SecurityProvider, () => this._SecurityProvider = Services.Get<ISecurityProvider>(false) ?? new DebyNothing());

        private static T CacheGet<T>(string key) where T : class
        {
            // Both a missing key and a value of another type give null.
            if (!_Cache.TryGetValue(key, out var value))
                return null;
            return value as T;
        }

        private static void CacheSet(string key, object value)
        {
            // MemoryCache commits an entry when it is disposed, so Value and the expiry must be
            // set inside the using block; each successful read extends the 15-minute window.
            using (var entry = _Cache.CreateEntry(key))
            {
                entry.Value = value;
                entry.SlidingExpiration = TimeSpan.FromMinutes(15);
            }
        }

        #endregion
    }
}
