/*
 * Declares the contracts that Server composes. Content providers answer page, hierarchy, menu,
 * attachment, image and index lookups, and a security provider decides which books are visible or
 * editable. Most lookups return a success flag with the value, and Server stops at the first
 * provider that reports success.
 */
using System;
using System.Collections.Generic;
using Lucene.Net.Index;

namespace Ragtime.Doc
{
    public interface IProvider
    {
        string Id { get; }
        string[] GetBooks();
        (bool success, Guid pageRef) GetPageRef(string pageId);
        (bool success, PageDto page) GetPage(string pageId, bool editorMode);
        (bool success, IEnumerable<(string, string)> value) GetPagePath(string pageId, bool editorMode);
        (bool success, PageContent page) GetPageContent(string pageId, bool editorMode);
        (bool success, HierarchyDto value) GetHierarchy(string hierarchyId, bool editorMode);
        /// <summary>
        /// Returns a plain array with no flag, because Server concatenates the menus of every
        /// provider.
        /// </summary>
        PageLinkDto[] GetMainMenu(string[] books, bool editorMode);
        (bool success, byte[] bytes) GetAttachment(string pageId, string name, bool editorMode);
        (bool success, (Image image, byte[] bytes) result) GetImage(string imageId);
        /// <summary>
        /// May return null; Search skips null readers.
        /// </summary>
        IndexReader GetIndex();
    }

    public interface ISecurityProvider
    {
        void Authenticate(string userToken);
        bool IsBookPermitted(string bookId);
        bool IsBookEditable(string bookId);
    }

    public interface ILogger
    {
        void PageFetched(string pageId, string pageTitle, string providerId, bool success);
    }

    public interface IPageInfoProvider
    {
        bool Active { get; }
        string GetHtml(string pageId);
    }
}
