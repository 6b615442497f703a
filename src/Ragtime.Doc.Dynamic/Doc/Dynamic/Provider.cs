/*
 * Serves pages of the dynamic document store through IProvider. Most calls first resolve a page id
 * with Page.GetRef, which returns whether the page was found, its ref, and whether the caller may
 * see its editable content. They then query the Page table inside a Database.Use scope. Viewers of
 * a page that is not editable get a plain-text state notice instead of its body. editorMode also
 * decides whether hierarchy trees keep inactive children and get state colours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lucene.Net.Index;
using Microsoft.Extensions.Options;
using Ragtime.Data;
using Ragtime.Doc;

namespace Ragtime.Doc.Dynamic
{
	/// <summary>
	/// Lightweight page projection used for menus and trees. BookId is what GetMainMenu matches
	/// against the requested book ids.
	/// </summary>
	public class PageLite
	{
		public Guid Ref;
		public string Id;
		public Guid ParentRef;
		public string Title;
		public int Order;
		public string BookId;
		public PageState State;
	}

	/// <summary>
	/// Active decides whether a child is shown outside editor mode. A null Children list is treated
	/// as a leaf.
	/// </summary>
	public class TreeNode : PageLite
	{
		public bool Active;
		public List<TreeNode> Children;
	}
	
	public class Provider : IProvider
	{
		/// <summary>
		/// The only attachment name GetAttachment serves, and the name GetPage advertises for the
		/// source file, so both uses must agree.
		/// </summary>
		private const string CONTENT = "Content";
		
		string IProvider.Id => GetType().FullName;

		(bool, Guid) IProvider.GetPageRef(string pageId)
		{
			// Always resolves in editor mode and discards the editability flag.
			var (pageFound, pageRef, isEditable) = Page.GetRef(pageId, true);
			return (pageFound, pageRef);
		}

		(bool, PageDto) IProvider.GetPage(string pageId, bool editorMode)
		{
			using (Database.Use())
			{
				var (pageFound, pageRef, isEditable) = Page.GetRef(pageId, editorMode);
				if (!pageFound) return (false, default);

				// Projects only the columns PageDto needs; Book is read as the related book's Id.
				var page = Page.Table()
					.Where(@_ => @_.Ref==pageRef)
					.Select(@_ => new
					{
						@_.Ref, 
						@_.Id, 
						@_.Title, 
						Book = @_.Book.Id,
						@_.ModifyDate,
						@_.ModifyUserPresentation,
						ContentSourceFileName = @_.SourceFileName,
						ContentSourceMimeType = @_.SourceMimeType,
						State = @_._State
					})
					.FirstOrDefault();

				var attachments = new List<AttachmentDto>();
				// The source file is offered as an attachment only to callers who may edit, and
				// only when a source file name is stored.
				if (isEditable)
				{
					if (page.ContentSourceFileName!=null)
						attachments.Add(new AttachmentDto
						{
							Name = CONTENT,
							Title = "Содержимое",
							FileName = page.ContentSourceFileName,
							MimeType = page.ContentSourceMimeType,
						});
				}
				
				// Content is left empty; the body comes from GetPageContent. HierarchyId is null
				// when Page.GetHierarchyRoot returns nothing.
				return (true, new PageDto
				{
					Ref = page.Ref,
					Id = page.Id,
					Title = page.Title,
					Book = page.Book,
					HierarchyId = Page.GetHierarchyRoot(page.Ref)?.Ref.ToString(),
					Content = "",
					Isolate = true,
					CommitDate = isEditable ? page.ModifyDate : DateTime.UtcNow,
					CommitAuthor = isEditable ? page.ModifyUserPresentation : "",
					Attachments = attachments.ToArray(),
				});
			}
		}

		(bool, IEnumerable<(string, string)>) IProvider.GetPagePath(string pageId, bool editorMode)
		{
			var (pageFound, pageRef, isEditable) = Page.GetRef(pageId, editorMode);
			if (!pageFound) return (false, default);
			return (true, Page.GetPath(pageRef).Select(a => (a.Id, a.Title)));
		}

		(bool, PageContent) IProvider.GetPageContent(string pageId, bool editorMode)
		{
			using (Database.Use())
			{
				var (pageFound, pageRef, isEditable) = Page.GetRef(pageId, editorMode);
				if (!pageFound) return (false, default);

				// For example, a Draft page opened by a viewer returns text/plain with a ".txt"
				// extension and the draft notice as UTF-8. An Active page that is still not
				// editable gets empty text.
				if (!isEditable)
				{
					var draftPage = Page.Table()
						.Where(@_ => @_.Ref==pageRef)
						.Select(@_ => new { @_.Title, State = @_._State })
						.FirstOrDefault();

					var stateRepresentation = draftPage.State switch
					{
						PageState.Draft => "Страница находится в разработке",
						PageState.Archive => "Страница находится в архиве",
						_ => "",
					};

					return (true, new PageContent
					{
						PageId = pageId,
						PageTitle = draftPage.Title,
						MimeType = "text/plain",
						FilenameExtension = ".txt",
						Content = Utils.AsUtf8(stateRepresentation),
					});
				}
				
				// Loads the whole row because the extension comes from an instance method on the
				// entity.
				var page = Page.Table()
					.Where(@_ => @_.Ref == pageRef)
					.FirstOrDefault();

				return (true, new PageContent
				{
					PageId = pageId,
					PageTitle = page.Title,
					MimeType = page.PresentationMimeType,
					FilenameExtension = page.GetPresentationFilenameExtension(),
					Content = page.PresentationBytes,
				});
			}
		}

		(bool, HierarchyDto) IProvider.GetHierarchy(string hierarchyId, bool editorMode)
		{
			using (Database.Use())
			{
				// hierarchyId must be a Guid string; Guid.Parse throws FormatException otherwise.
				var root = Guid.Parse(hierarchyId);
				var rootPage = Page.GetTree(root, editorMode, !editorMode);
				if (rootPage == null) return (false, default);

				return (true, new HierarchyDto
					{
						Tree = new[] { ConvertPages(rootPage) },
						Editable = true,
						Book = rootPage.BookId,
					});

					// Recursive conversion. Outside editor mode, an inactive child is dropped
					// together with its whole subtree.
					Tree<PageLinkDto> ConvertPages(TreeNode page)
					{
						var node = new Tree<PageLinkDto>
						{
							Value = new PageLinkDto
							{
								Id = page.Id,
								Presentation = page.Title,
								NodeId = page.Ref.ToString(),
								Color = getColor(page),
							}
						};

						if (page.Children!=null)
						{
							var children = editorMode ? page.Children : page.Children.Where(a => a.Active);
							node.Children = children.Select(ConvertPages).ToArray();
						}

						return node;
					}

					// Colours appear only in editor mode: Draft is orange, Archive is silver, and
					// any other state gets null.
					string getColor(PageLite page)
					{
						if (!editorMode) return null;

						return page.State switch
						{
							PageState.Draft => "orange",
							PageState.Archive => "silver",
							_ => null,
						};
					}
			}
		}

		PageLinkDto[] IProvider.GetMainMenu(string[] books, bool editorMode)
		{
			using (Database.Use())
			{
				// A null books list means no filter. The ordering sorts by Order, then by Title.
				IEnumerable<PageLite> pages = Page.GetRoots(editorMode);

				if (books!=null)
					pages = pages.Where(page => books.Contains(page.BookId)).ToArray();

				return pages.OrderBy(a => a.Order).ThenBy(a => a.Title)
					.Select(a => new PageLinkDto {Id = a.Id, NodeId = a.Ref.ToString(), Presentation = a.Title})
					.ToArray();
			}
		}

		(bool, byte[]) IProvider.GetAttachment(string pageId, string name, bool editorMode)
		{
			using (Database.Use())
			{
				if (name==CONTENT)
				{
					var (pageFound, pageRef, isEditable) = Page.GetRef(pageId, editorMode);
					// Reports "not found" both for a missing page and for one the caller may not
					// edit.
					if (!pageFound || !isEditable) return (false, default);

					var result = Page.Table()
						.Where(@_ => @_.Ref==pageRef)
						.Select(@_ => @_.SourceBytes)
						.FirstOrDefault();

					return (true, result);
				}

				throw new NotImplementedException();
			}
		}

		IndexReader IProvider.GetIndex()
		{
			return Indexer.Reader;
		}

		string[] IProvider.GetBooks()
		{
			// Returns the Id of every Book record.
			return Book.Records().Select(@_ => @_.Id).ToArray();
		}

		(bool, (Image, byte[])) IProvider.GetImage(string imageId)
		{
			return (false, default);
		}
	}
}
