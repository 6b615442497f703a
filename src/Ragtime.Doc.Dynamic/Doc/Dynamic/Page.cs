namespace Ragtime.Doc.Dynamic;

using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Ragtime;
using Ragtime.Client;
using Ragtime.Data;
using Ragtime.DataService;
using Ragtime.Doc.Dynamic;
using Ragtime.StateModel;
using Ragtime.RefObject;
using Ragtime.Search.Text;
using Ragtime.Serialization;
using Ragtime.TableViewer;
using Ragtime.Word;
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using LinqToDB;
using LinqToDB.Mapping;
using Field = Ragtime.Metadata.Field;
using Metadata = Ragtime.Metadata;

[GeneratedCode("Ragtime", "0")]
[Metadata.Metadata(@"H4sIAAAAAAAACqVWS2/aQBD+K5bvEBIeoRIQ5YWC1DwEpJeqihZ7Sd0YL1qbJOSURx+HRk3VS6se+rr0SpNS0Tz/wvqX9C90dm2DbUxCmwPCnhl/33wz41n/ubjJzew2dGkbU1MjRl6ejCdkCRsKUTVjMy+3rHosK88UcmVcX609w4olldS8XEukEol6Mh3DGTQZS6F0LZadTiZjNWW6lnqQVLKZTFaWVlADm02k4LxcRpuW1sDxBaLEF9oGamiK48/La2gTy4VcxSIUrlyjG78B8RsiQJoo5NY1aR41LZEn+2of2vusw65Yz37JOrLnWtNbFOnhAPu1QKhSpGwtaSZwtQsWbeHcRMCUWzfxoqpxHNP1+y25ooZ11U2xpMrSuhYfZPSRXbOfslRtN8FrWhQKKEuurHhF2wNrGopbbunYjJfqi42m1c7Li5QSKpLzg88RsgUlH2IAMeyMqwVnlThxIqiMkbpq6ADI0x6TpapZOg5xvIeSnYGSC/idwu/8dkVToyV51iohDwkfpiptGQqy8FAea4hiwxrW+4VXFNp3yLrswj62D9g569gnkn0Qbr5bjv6o+NFXqYppCPkzu7b37RNAB4WAB3K74ubURT2R2KkEli7wdMHa9cqgGZbAWtJUFRteuUOU88SwQBF/wnsuYArk8g16esNzuHb5foHhEu6gDZG9DVePYhOQEYdbhpfGzxpuWiC9QXC4p+kIif+WyFzbwqaXRQ1uHj8ZkUWYfRnt3ps9kxo5tfCPYYPVkW7iuxtZIS2q4KKmY34fatwHdsmH8TmMzG8YoM5YRQ8jRpf+Dq0OyKB/UfP0P2ndOhGROYzf50B8RMtLEEUNvrpvkXyvxlZgOPAyUbHuXrvQCxTVYQwfIb0Fd7DPhME3eYPafhcv6JVYFD2+G8FbJHQHUaCeVSxt29tvfgLhwH2GyRDoW3YOK64HkFe8W+CbgzPJweRXVeJmuIJ33LNoVtfJDpcbFOfxUeWpn3AqRPhOgjW6b78QnN1IRi9l59A0TMHqlyN0Filp9OvHF7D3WIDuE7uxj9gPmEUombNjYX8fR4MHBDv4HigncB1BOU5T7COOKvEiSvarcKMihVC3TsM8fVewU/2q9QB9LCUeqEvhwY4sVkgMHEL+4nXguOvZbwThhH+eS4aKd31fJuLVMZ1rHtv/fiv8Bd73Bdz0CQAA", true)]
[Metadata.MetadataLocation(@"Ragtime.Doc.Dynamic", @"Ragtime.Doc.Dynamic.Page", @"Ragtime.Doc.Dynamic.Page", @"C:\Work\Ragtime\Ragtime.PG\Main\Doc\Ragtime.Doc.Dynamic\Src\Page.metadata")]
[Metadata.MetadataItem(typeof(Page), "b0400f35-e6a1-4a5b-8733-bc7b493c8668", "")]
[Table(@"Ragtime_Doc_Page", IsColumnAttributeRequired = true)]
public class Page : IRefObject, IReferencable, global::Ragtime.Security.IAny, IHasEditions, IHasHistory, IHasStateModel, IHasFulltextLookup, Ragtime.ImportExport.IExportable, Ragtime.ImportExport.IImportable
{
	#region Events
	public static Event<EntityEventHandler<Page>> BeforeMakeNew = new();
	public static Event<RefObject.NewEventHandler<Guid, Page>> OnMakeNew = new();
	public static Event<EntityEventHandler<Page>> OnComplete = new();
	public static Event<Calculation.CalculationEventHandler<Page>> OnCalculate = new();
	public static Event<RefObject.ValidateEventHandler<Page>> OnValidate = new();
	public static Event<EntityEventHandler<Page>> OnApplyRules = new();
	public static Event<EntityEventHandler<Page>> BeforeStore = new();
	public static Event<EntityEventHandler<Page>> AfterStore = new();
	public static Event<RefObject.DeleteEventHandler<Guid, Page>> BeforeDelete = new();
	public static Event<RefObject.DeleteEventHandler<Guid, Page>> AfterDelete = new();
	public static Event<EntityEventHandler<Page>> BeforeKill = new();
	public static Event<EntityEventHandler<Page>> AfterKill = new();
	public static Event<EntityEventHandler<Page>> BeforeRevive = new();
	public static Event<EntityEventHandler<Page>> AfterRevive = new();
	public static Event<RefObject.StoreSlaveEventHandler<Guid>> AfterStoreSlave = new();
	[Runtime.Init]
	private static void ΞApiInitΞ()
	{
		Ref<Page>.Initialize();
		Array<Ref<Page>>.Initialize();
		OnDeserialized += (Page e) => e.LinkTableParts(true);
	}

	public static EntityEventHandler<Page> OnDeserialized;

	[OnDeserialized]
	private void ΞOnDeserializedΞ(StreamingContext context)
	{
		OnDeserialized?.Invoke(this);
	}
	#endregion

	#region Guards
	public static global::Ragtime.Security.UnsecuredGuard Guard => new global::Ragtime.Security.UnsecuredGuard();
	global::Ragtime.Security.IGuard IRefObject.Guard => Guard;
	#endregion

	#region Editions
	public static IQueryable<Page> PermittedRecords(bool withKilled)
	{
		return Guard.Permitted(Records(withKilled), x => x.LabelThumbprint, null);
	}

	public static IQueryable<Page> PermittedRecords()
	{
		return PermittedRecords(false);
	}

	public void NewEdition()
	{
		using (var transaction = Database.Current.EnterTransaction(IsolationLevel.Unspecified))
		{
			var next = Ragtime.RefObject.Edition.CodeHelper.Create<Page>(this);
			Write();
			transaction.Commit();
		}
	}

	public Page DeleteEdition()
	{
		using (var transaction = Database.Current.EnterTransaction(IsolationLevel.Unspecified))
		{
			var prevEdition = Ragtime.RefObject.Edition.CodeHelper.GetPrevEdition<Page>(this);
			var page = Ragtime.RefObject.Edition.CodeHelper.Delete<Page>(this, prevEdition);
			page.Write();
			transaction.Commit();
			return page;
		}
	}

	IRefObject IHasEditions.DeleteEdition() => DeleteEdition();

	[UiAttribute]
	public static Guid PrintEdition(Guid @ref, int edition)
	{
		var result = Guid.Empty;
		return result;
	}

	[Runtime.Init]
	public static void ΞEditionInitΞ()
	{
		_ = OnMakeNew += (e, sourceRef) =>
		{
			e.DraftRef = Guid.Empty;
			e.HasDraft = false;
			e.Edition = 0;
			e.CreateEditionUserRef = Guid.Empty;
			e.CreateEditionDate = default;
		};
		_ = OnComplete += e =>
		{
			if (e.Edition == 0)
			{
				e.Edition = 1;
				e.CreateEditionUserRef = global::Ragtime.Security.User.Current.Ref;
				e.CreateEditionDate = DateUtils.ClientNow;
			}
			e.HasDraft = e.DraftRef.IsNotNullOrEmpty();
		};
		_ = OnValidate += (e, getOld, getDiff) =>
		{
			OperationError.ThrowIf(e.IsOldEdition, "A582CF1EECB2.Page", "IsOldEdition==true");
			if (e.DraftRef.IsNotNullOrEmpty())
			{
				var oldEdition = getOld();
				if (oldEdition.DraftRef.IsNotNullOrEmpty())
				{
					var modified = getDiff().GetQuery().IgnoreUnstable().Modified();
					ApplicationError.ThrowIf(modified, $"У документа имеется черновик следущей редакции, поэтому его изменения запрещены. Документ: {oldEdition.Presentation}");
				}
			}
		};
	}

	public static Page TryGetEdition(Guid @ref, int n)
	{
		return Ragtime.RefObject.Data.GetEdition(Guid.Parse("b0400f35-e6a1-4a5b-8733-bc7b493c8668"), @ref, n) as Page;
	}

	public static Page GetEdition(Guid @ref, int n)
	{
		return Ragtime.RefObject.Data.GetEdition(Guid.Parse("b0400f35-e6a1-4a5b-8733-bc7b493c8668"), @ref, n) as Page;
	}

	public static Page GetEditionAt(Guid @ref, DateTimeOffset date)
	{
		return Ragtime.RefObject.Edition.CodeHelper.TryGetAt<Page>(@ref, date);
	}

	public Page TryGetPrevEdition() => TryGetEdition(Ref, Edition - 1);

	private void DoBeforeLeaveDraft()
	{
		if (Ref == FamilyRef)
			return;
		Table()
			.Where(_ => _.ParentRef == Ref)
			.Set(_ => _.ParentRef, _ => FamilyRef)
			.Update();
		ClearCache();
	}

	private void DoAfterEnterDraft()
	{
		if (Ref == FamilyRef)
			return;
		var draftRef = Ref;
		Table()
			.Where(_ => _.ParentRef == FamilyRef)
			.Set(_ => _.ParentRef, _ => draftRef)
			.Update();
		ClearCache();
	}

	public static void EnsureRoot(Book book)
	{
		var root = Table().Where(_ => _.BookRef == book.Ref && _.ParentRef == Guid.Empty).FirstOrDefault();
		if (root == null)
		{
			root = new Page { Id = $"{book.Id}.Root", Title = book.Description, BookRef = book.Ref };
			root.Write();
		}
	}

	[UiAttribute]
	private static bool IsRoot(string pageId, bool editorMode)
	{
		var (found, @ref, isActive) = GetRef(pageId, editorMode);
		if (!found)
			return false;

		return Table().Where(_ => _.Ref == @ref && _.ParentRef == Guid.Empty).Any();
	}

	[UiAttribute]
	private static bool HasChildren(string pageId, bool editorMode)
	{
		var (found, @ref, isActive) = GetRef(pageId, editorMode);
		if (!found)
			return false;

		return Table()
			.Where(_ => _.ParentRef == @ref)
			.Select(_ => _.Ref)
			.Any();
	}

	[UiAttribute]
	private static Page CreateNew(string currentPageId, bool createChild)
	{
		var (found, currentPageRef, isActive) = GetRef(currentPageId, true);
		OperationError.ThrowIf(!found, "771637969D60", $"Страница не найдена: {currentPageId}");
		var currentPage = Table()
			.Where(_ => _.Ref == currentPageRef)
			.Select(_ => new { _.Ref, _.BookRef, _.ParentRef })
			.FirstOrDefault()!;
		Guid parentRef;
		int pageOrder;
		if (createChild)
		{
			parentRef = currentPage.Ref;
			pageOrder = PlaceLastChild(currentPage.Ref);
		}
		else
		{
			parentRef = currentPage.ParentRef;
			pageOrder = PlaceNextSibling(currentPage.ParentRef, currentPage.Ref);
		}
		return new Page
		{
			BookRef = currentPage.BookRef,
			ParentRef = parentRef,
			Order = pageOrder,
		};
	}

	[UiAttribute]
	private static Page GetById(string pageId, bool editorMode)
	{
		var (found, @ref, _) = GetRef(pageId, editorMode);
		if (!found)
			throw new ApplicationError("Страница не найдена: " + pageId);
		return Get(@ref)!;
	}

	[UiAttribute]
	private void UpdateContent()
	{
		switch (ContentType)
		{
			case ContentType.None:
				PresentationBytes = "".AsUtf8();
				PresentationMimeType = "text/html";
				SourceFileName = null;
				SourceMimeType = null;
				SourceBytes = null;
				break;

			case ContentType.Docx:
				if (Presentation64 == null)
				{
					if (Source64 != null)
					{
						var presenter = new DocxPresenter();
						PresentationBytes = presenter.Run(SourceFileName, Convert.FromBase64String(Source64));
						PresentationMimeType = "text/html";
						SourceBytes = Convert.FromBase64String(Source64);
					}
				}
				break;

			case ContentType.Pdf:
				if (Source64 != null)
				{
					SourceBytes = Convert.FromBase64String(Source64);
					PresentationBytes = SourceBytes;
					PresentationMimeType = "application/pdf";
				}
				break;

			case ContentType.MindManager:
				if (Source64 != null)
				{
					PresentationBytes = Convert.FromBase64String(Source64);
					PresentationMimeType = "text/html";
					SourceBytes = PresentationBytes;
				}
				break;

			default:
				throw new NotImplementedException();
		}
	}

	[UiAttribute]
	private static Page ClearContent(Guid @ref)
	{
		var page = TryGet(@ref);

		if (page != null)
		{
			page.PresentationMimeType = null;
			page.PresentationBytes = null;
			page.SourceFileName = null;
			page.SourceMimeType = null;
			page.SourceBytes = null;
			// Else Write keeps the old type with no bytes, and the page's content can't be served.
			page.ContentType = ContentType.None;
			page.Write();
		}

		return page;
	}

	[UiAttribute]
	private static void Remove(string pageId, bool deleteChildren)
	{
		var (found, pageRef, isActive) = GetRef(pageId, true);
		var parentRef = Table()
			.Where(_ => _.Ref == pageRef)
			.Select(_ => _.ParentRef)
			.FirstOrDefault();
		if (parentRef == Guid.Empty)
		{
			ApplicationError.Throw("Корневую страницу нельзя удалить");
		}

		void deletePage(Guid @ref)
		{
			if (deleteChildren)
			{
				var childrenRefs = Table()
					.Where(_ => _.ParentRef == @ref)
					.Select(_ => _.Ref)
					.ToArray();
				foreach (var childRef in childrenRefs)
					deletePage(childRef);
			}
			else
			{
				Table()
					.Where(_ => _.ParentRef == @ref)
					.Set(_ => _.ParentRef, _ => parentRef)
					.Update();
			}
			Delete(@ref);
		}

		using (var transaction = Database.Current.EnterTransaction(IsolationLevel.Unspecified))
		{
			deletePage(pageRef);
			transaction.Commit();
			ClearCache();
		}
	}

	public string GetText()
	{
		switch (PresentationMimeType)
		{
			case "text/html": return new HtmlTextExtractor().Extract(PresentationBytes);
			case "application/pdf": return new PdfTextExtractor().Extract(PresentationBytes);
			default: return "";
		}
	}

	public string GetPresentationFilenameExtension()
	{
		switch (PresentationMimeType)
		{
			case "text/html": return ".html";
			case "application/pdf": return ".pdf";
			default: throw new OperationError("88B6359B68AF", "Bad PresentationMimeType");
		}
	}

	public static (
		bool found,
		Guid @ref,
		bool isActive) GetRef(
		string pageId, bool editorMode)
	{
		var states = Table()
			.Where(_ => _.Id == pageId)
			.Select(_ => new { _.Ref, State = _._State })
			.ToArray();
		if (states.Length == 0)
			return (false, Guid.Empty, false);
		PageState[] preferred;
		Func<PageState, bool> isActive;
		if (editorMode)
		{
			preferred = [PageState.Draft, PageState.Active, PageState.Archive];
			isActive = (PageState state) => state == PageState.Draft || state == PageState.Active;
		}
		else
		{
			preferred = [PageState.Active, PageState.Draft, PageState.Archive];
			isActive = (PageState state) => state == PageState.Active;
		}
		foreach (var state in preferred)
		{
			var data = states.FirstOrDefault(a => a.State == state);
			if (data != null)
				return (true, data.Ref, isActive(data.State));
		}
		return (false, Guid.Empty, false);
	}

	public static IEnumerable<PageLite> GetPath(Guid pageRef)
	{
		var list = new List<PageLite>();
		var pages = GetPages();
		for (var current = pageRef; pages.TryGetValue(current, out var page); current = page.ParentRef)
			list.Add(page);
		list.Reverse();
		return list;
	}

	public static PageLite? GetHierarchyRoot(Guid pageRef)
	{
		var pages = GetPages();
		if (!pages.TryGetValue(pageRef, out var page))
			return null;
		while (page.ParentRef != Guid.Empty)
		{
			if (page.ParentRef == page.Ref)
				return null;
			page = pages[page.ParentRef];
		}
		return page;
	}

	public static TreeNode GetTree(Guid rootPageRef, bool editorMode, bool hideArchive)
	{
		var pages = GetPages();

		var nodes = new Dictionary<Guid, TreeNode>();
		TreeNode? rootNode = null;

		static TreeNode createNode(PageLite page) => new TreeNode
		{
			Ref = page.Ref,
			ParentRef = page.ParentRef,
			Id = page.Id,
			Title = page.Title,
			BookId = page.BookId,
			Order = page.Order,
			State = page.State,
		};

		bool proc(PageLite page)
		{
			if (nodes.ContainsKey(page.Ref))
				return true;
			if (page.Ref == rootPageRef)
			{
				rootNode = createNode(page);
				nodes[page.Ref] = rootNode;
				return true;
			}
			if (page.ParentRef == Guid.Empty)
				return false;
			nodes[page.Ref] = null!;
			if (proc(pages[page.ParentRef]))
			{
				var node = createNode(page);
				nodes[page.Ref] = node;
				var parentNode = nodes[node.ParentRef];
				parentNode.Children ??= [];
				parentNode.Children.Add(node);
				return true;
			}
			else
			{
				nodes.Remove(page.Ref);
				return false;
			}
		}

		foreach (var page in pages.Values)
			proc(page);

		var dedupNodes = new Dictionary<string, TreeNode>();
		foreach(var node in nodes.Values)
		{
			if (!dedupNodes.TryGetValue(node.Id, out var alreadyAddedNode))
				dedupNodes[node.Id] = node;
			else
			{
				if (alreadyAddedNode.State == PageState.Archive)
					dedupNodes[node.Id] = node;
				if (editorMode)
				{
					if (node.State == PageState.Draft)
						dedupNodes[node.Id] = node;
				}
				else
				{
					if (node.State == PageState.Active)
						dedupNodes[node.Id] = node;
				}
			}
		}

		if (hideArchive)
		{
			foreach (var node in dedupNodes.Values.ToArray())
			{
				if (node.State == PageState.Archive)
					dedupNodes.Remove(node.Id);
			}
		}

		void markActive(TreeNode node)
		{
			node.Active = true;
			if (nodes.TryGetValue(node.ParentRef, out var parent))
				if (!parent.Active)
					markActive(parent);
		}

		dedupNodes!.Values
			.ToList()
			.ForEach(_ => markActive(_));

		void removeInactive(TreeNode node)
		{
			if (node.Children != null)
			{
				for (var i = node.Children.Count - 1; i >= 0; i--)
				{
					var child = node.Children[i];
					if (!child.Active)
						node.Children.RemoveAt(i);
					else
						removeInactive(child);
				}
			}
		}

		removeInactive(rootNode!);

		return rootNode!;
	}

	public static IEnumerable<PageLite> GetRoots(bool editorMode)
	{
		var pages = GetPages();
		var roots = new Dictionary<string, PageLite>();
		if (!editorMode)
		{
			var active = new HashSet<PageLite>();
			void proc(PageLite page)
			{
				if (active.Contains(page))
					return;
				active.Add(page);
				if (pages.TryGetValue(page.ParentRef, out var parent))
					proc(parent);
			}

			foreach (var page in pages.Values)
			{
				if (page.State == PageState.Active)
					proc(page);
			}

			foreach (var page in pages.Values.Where(a => a.ParentRef == Guid.Empty))
				if (active.Contains(page))
					roots[page.Id] = page;
		}
		else
		{
			foreach (var page in GetPages().Values.Where(a => a.ParentRef == Guid.Empty))
				if (!roots.ContainsKey(page.Id))
					roots[page.Id] = page;
				else if (page.State == PageState.Draft)
					roots[page.Id] = page;
		}
		return roots.Values;
	}

	private static int PlaceFirstChild(Guid parentRef)
	{
		var firstOrder = Table()
			.Where(_ => _.ParentRef == parentRef)
			.OrderBy(_ => _.Order)
			.Select(_ => _.Order)
			.FirstOrDefault();

		return firstOrder - 1000;
	}

	private static int PlaceLastChild(Guid parentRef)
	{
		var lastOrder = Table()
			.Where(_ => _.ParentRef == parentRef)
			.OrderByDescending(_ => _.Order)
			.Select(_ => _.Order)
			.FirstOrDefault();

		return lastOrder + 1000;
	}

	private static int PlaceNextSibling(Guid parentRef, Guid pageRef)
	{
		var children = Table()
			.Where(_ => _.ParentRef == parentRef)
			.OrderBy(_ => _.Order)
			.Select(_ => new { _.Ref, _.Order })
			.ToArray();

		var page = children.First(_ => _.Ref == pageRef);
		var nextPages = children.Where(_ => _.Order > page.Order).ToArray();
		if (nextPages.Length == 0)
			return page.Order + 1000;

		var newOrder = page.Order + (nextPages[0].Order - page.Order) / 2;

		if (newOrder == page.Order)
		{
			newOrder = page.Order + 1000;
			var nextOrder = newOrder + 1000;
			foreach (var child in nextPages)
			{
				Table()
					.Where(_ => _.Ref == child.Ref)
					.Set(_ => _.Order, _ => nextOrder)
					.Update();
				nextOrder += 1000;
			}
			ClearCache();
		}
		return newOrder;
	}

	private class PlacePageNodeDto
	{
		[JsonProperty("ref")]
		public Guid Ref;
		[JsonProperty("path")]
		public string[] Path = null!;
		[JsonProperty("pageId")]
		public string PageId = null!;
		[JsonProperty("title")]
		public string Title = null!;
		[JsonProperty("icon")]
		public string Icon = null!;
	}

	[UiAttribute]
	private static PlacePageNodeDto[] GetPlaceTree(string currentPageId)
	{
		var (found, currentPageRef, isActive) = GetRef(currentPageId, true);

		IEnumerable<PlacePageNodeDto> list(TreeNode page, string[] parentPath)
		{
			var path = parentPath.Append(page.Ref.ToString()).ToArray();

			yield return new PlacePageNodeDto
			{
				Ref = page.Ref,
				Path = path,
				Title = page.Title,
				PageId = page.Id,
				Icon = page.Ref == currentPageRef ? "fas fa-file-alt" : "far fa-file",
			};

			if (page.Ref != currentPageRef && page.Children != null)
				foreach (var child in page.Children)
					foreach (var item in list(child, path))
						yield return item;
		}

		var currentPage = GetHierarchyRoot(currentPageRef)!;
		var pageTree = GetTree(currentPage.Ref, true, true);
		return list(pageTree, []).ToArray();
	}

	[UiAttribute]
	private static void PlacePage(string pageId, Guid refPageRef, bool placeAsChild)
	{
		Guid parentRef;
		int order;

		var (found, pageRef, isActive) = GetRef(pageId, true);

		if (placeAsChild == false) // перемещение после
		{
			parentRef = Table()
				.Where(_ => _.Ref == refPageRef)
				.Select(_ => _.ParentRef)
				.FirstOrDefault();
			if (pageRef == parentRef)
				throw new ApplicationError("Указанное перемещение страницы недопустимо");
			PageAShouldNotBeChildOfPageB(parentRef, pageRef);
			order = PlaceNextSibling(parentRef, refPageRef);
		}
		else
		{
			parentRef = refPageRef;
			if (pageRef == parentRef)
				throw new ApplicationError("Указанное перемещение страницы недопустимо");
			PageAShouldNotBeChildOfPageB(parentRef, pageRef);
			order = PlaceFirstChild(refPageRef);
		}

		Table()
			.Where(_ => _.Ref == pageRef)
			.Set(_ => _.ParentRef, _ => parentRef)
			.Set(_ => _.Order, _ => order)
			.Update();

		ClearCache();
	}

	private static void PageAShouldNotBeChildOfPageB(Guid aRef, Guid bRef)
	{
		var pages = GetPages();
		var aIsNotChildOfB = true;
		for (var current = aRef; pages.TryGetValue(current, out var page); current = page.ParentRef)
		{
			if (page.Ref == bRef)
			{
				aIsNotChildOfB = false;
				break;
			}
		}
		if (!aIsNotChildOfB)
			throw new ApplicationError("Указанное перемещение страницы недопустимо");
	}

	private static IReadOnlyDictionary<Guid, PageLite> GetPages()
	{
		return _Cache.GetOrCreate("Hierarchy", e =>
		{
			using (Database.UseMarsClone())
			{
				var dictionary = new Dictionary<Guid, PageLite>();
				var data = Table()
					.OrderBy(_ => _.ParentRef)
					.ThenBy(_ => _.Order)
					.Select(_ => new
					{
						_.Ref,
						_.Id,
						_.ParentRef,
						_.Title,
						_.Order,
						_.BookRef,
						_._State,
					})
					.ToArray();

				var pages = data
					.Select(a => new PageLite
					{
						Ref = a.Ref,
						Id = a.Id,
						BookId = Book.GetBookId(a.BookRef),
						ParentRef = a.ParentRef,
						Title = a.Title,
						Order = a.Order,
						State = a._State,
					})
					.ToArray();

				foreach (var page in pages)
					dictionary[page.Ref] = page;

				e.Value = dictionary;
				e.SlidingExpiration = TimeSpan.FromMinutes(10);
				return dictionary;
			}
		})!;
	}

	private static IMemoryCache _Cache = new Microsoft.Extensions.Caching.Memory.MemoryCache(new MemoryCacheOptions());

	private static void ClearCache() => _Cache = new Microsoft.Extensions.Caching.Memory.MemoryCache(new MemoryCacheOptions());
	#endregion

	#region Metadata
	public static Metadata.RefObject Metadata => Ragtime.Metadata.Cataloque.GetItem<Metadata.RefObject>(typeof(Page), true);
	public Metadata.RefObject GetMetadata() => Metadata;
	Guid IReferencable.TypeId => GetMetadata().Id;
	#endregion

	#region Properties
	[Column("Ref", CanBeNull = false, DataType = DataType.Guid, IsPrimaryKey = true, PrimaryKeyOrder = 0)]
	[ColumnDeclaration(Name = "Ref", DataType = DataType.Guid)]
	public Guid Ref
	{
			get
			{
				return _Ref;
			}
		set
		{
			_Ref = value;
			DoAfterChangeRef(value);
		}
	}
	private Guid _Ref;
	private void DoAfterChangeRef(Guid value)
	{
		LinkTableParts(false);
	}

	public static Field RefMetadata => Metadata.Fields.Get("Ref"); 

	[Column("FamilyRef", CanBeNull = false, DataType = DataType.Guid)]
	[ColumnDeclaration(Name = "FamilyRef", DataType = DataType.Guid)]
	public Guid FamilyRef
	{
			get
			{
				return _FamilyRef;
			}
		set
		{
			_FamilyRef = value;
		}
	}
	private Guid _FamilyRef;

	public static Field FamilyRefMetadata => Metadata.Fields.Get("FamilyRef"); 

	[Column("Presentation", CanBeNull = true, DataType = DataType.NVarChar)]
	[ColumnDeclaration(Name = "Presentation", DataType = DataType.NVarChar, Length = 255, Null = true)]
	public string? Presentation
	{
			get
			{
				return _Presentation;
			}
		set
		{
			_Presentation = value;
		}
	}
	private string? _Presentation;

	public static Field PresentationMetadata => Metadata.Fields.Get("Presentation"); 

	[Column("Hidden", CanBeNull = false, DataType = DataType.Boolean)]
	[ColumnDeclaration(Name = "Hidden", DataType = DataType.Boolean)]
	public bool Hidden
	{
			get
			{
				return _Hidden;
			}
		set
		{
			_Hidden = value;
		}
	}
	private bool _Hidden;

	public static Field HiddenMetadata => Metadata.Fields.Get("Hidden"); 

	public List<Ragtime.Log> Log
	{
		get
		{
			if (GetHasValue(0)) return _Log;
			SetHasValue(0);
			return _Log;
		}
		set
		{
			_Log = value;
			SetHasValue(0);
		}
	}
	private List<Ragtime.Log> _Log;

	public static Field LogMetadata => Metadata.Fields.Get("Log"); 

	public List<IRefObject> Slaves
	{
		get
		{
			if (GetHasValue(1)) return _Slaves;
			Slaves_Load(ref _Slaves);
			SetHasValue(1);
			return _Slaves;
		}
		set
		{
			_Slaves = value;
			SetHasValue(1);
		}
	}
	private List<IRefObject> _Slaves;
	private void Slaves_Load(ref List<IRefObject> value) 
	{
		value = Ragtime.RefObject.Slaves.CodeHelper.GetSlaves(Metadata.Id, Ref).ToList();
	}

	public static Field SlavesMetadata => Metadata.Fields.Get("Slaves"); 

	[Column("Ver", CanBeNull = false, DataType = DataType.Guid)]
	[ColumnDeclaration(Name = "Ver", DataType = DataType.Guid)]
	public Guid Ver
	{
			get
			{
				return _Ver;
			}
		set
		{
			_Ver = value;
		}
	}
	private Guid _Ver;

	public static Field VerMetadata => Metadata.Fields.Get("Ver"); 

	[Column("Killed", CanBeNull = false, DataType = DataType.Boolean)]
	[ColumnDeclaration(Name = "Killed", DataType = DataType.Boolean)]
	public bool Killed
	{
			get
			{
				return _Killed;
			}
		set
		{
			_Killed = value;
		}
	}
	private bool _Killed;

	public static Field KilledMetadata => Metadata.Fields.Get("Killed"); 

	[Column("LabelThumbprint", CanBeNull = false, DataType = DataType.Guid)]
	[ColumnDeclaration(Name = "LabelThumbprint", DataType = DataType.Guid)]
	public Guid LabelThumbprint
	{
			get
			{
				return _LabelThumbprint;
			}
		set
		{
			_LabelThumbprint = value;
		}
	}
	private Guid _LabelThumbprint;

	public static Field LabelThumbprintMetadata => Metadata.Fields.Get("LabelThumbprint"); 

	[Column("Edition", CanBeNull = false, DataType = DataType.Int32)]
	[ColumnDeclaration(Name = "Edition", DataType = DataType.Int32, ExplicitDefault = "1")]
	public int Edition
	{
			get
			{
				return _Edition;
			}
		set
		{
			_Edition = value;
		}
	}
	private int _Edition;

	public static Field EditionMetadata => Metadata.Fields.Get("Edition"); 

	[Column("CreateEditionDate", CanBeNull = false, DataType = DataType.DateTimeOffset)]
	[ColumnDeclaration(Name = "CreateEditionDate", DataType = DataType.DateTimeOffset)]
	public DateTimeOffset CreateEditionDate
	{
			get
			{
				return _CreateEditionDate;
			}
		set
		{
			_CreateEditionDate = value;
		}
	}
	private DateTimeOffset _CreateEditionDate;

	public static Field CreateEditionDateMetadata => Metadata.Fields.Get("CreateEditionDate"); 

	[Column("CreateEditionUserRef", CanBeNull = false, DataType = DataType.Guid)]
	[ColumnDeclaration(Name = "CreateEditionUserRef", DataType = DataType.Guid)]
	public Guid CreateEditionUserRef
	{
			get
			{
				return _CreateEditionUserRef;
			}
		set
		{
			_CreateEditionUserRef = value;
		}
	}
	private Guid _CreateEditionUserRef;

	public static Field CreateEditionUserRefMetadata => Metadata.Fields.Get("CreateEditionUserRef"); 

	[Association(ThisKey = "CreateEditionUserRef", OtherKey = "Ref", CanBeNull = true)]
	public global::Ragtime.Security.User? CreateEditionUser
	{
		get
		{
			return CodeHelper.GetCached<global::Ragtime.Security.User?>(CreateEditionUserRef, ref _CreateEditionUser);
		}
		set
		{
			CodeHelper.SetCached(ref _CreateEditionUser, value, a => CreateEditionUserRef = a);
		}
	}
	private global::Ragtime.Security.User? _CreateEditionUser;

	public string? CreateEditionUserPresentation => Ragtime.Presentation.Service.Get(Guid.Parse("59326d0b-1eb1-4c24-944c-cd24c2206de4"), CreateEditionUserRef, null);
	public bool IsOldEdition
	{
		get
		{
			if (GetHasValue(2)) return _IsOldEdition;
			SetHasValue(2);
			return _IsOldEdition;
		}
		set
		{
			_IsOldEdition = value;
			SetHasValue(2);
		}
	}
	private bool _IsOldEdition;

	public static Field IsOldEditionMetadata => Metadata.Fields.Get("IsOldEdition"); 

	[Column("DraftRef", CanBeNull = false, DataType = DataType.Guid)]
	[ColumnDeclaration(Name = "DraftRef", DataType = DataType.Guid)]
	public Guid DraftRef
	{
			get
			{
				return _DraftRef;
			}
		set
		{
			_DraftRef = value;
		}
	}
	private Guid _DraftRef;

	public static Field DraftRefMetadata => Metadata.Fields.Get("DraftRef"); 

	[Column("HasDraft", CanBeNull = false, DataType = DataType.Boolean)]
	[ColumnDeclaration(Name = "HasDraft", DataType = DataType.Boolean)]
	public bool HasDraft
	{
			get
			{
				return _HasDraft;
			}
		set
		{
			_HasDraft = value;
		}
	}
	private bool _HasDraft;

	public static Field HasDraftMetadata => Metadata.Fields.Get("HasDraft"); 

	[Column("State", CanBeNull = false, DataType = DataType.Int16)]
	[ColumnDeclaration(Name = "State", DataType = DataType.Int16)]
	public PageState _State
	{
			get
			{
				return __State;
			}
		set
		{
			__State = value;
		}
	}
	private PageState __State;

	public static Field _StateMetadata => Metadata.Fields.Get("_State"); 

	public string _StatePresentation => Ragtime.Presentation.Service.Get(Guid.Parse("21e5db13-07d1-6262-c13d-68c71ce4bd19"), this._State, null);

	[Column("CreateUserRef", CanBeNull = false, DataType = DataType.Guid)]
	[ColumnDeclaration(Name = "CreateUserRef", DataType = DataType.Guid)]
	public Guid CreateUserRef
	{
			get
			{
				return _CreateUserRef;
			}
		set
		{
			_CreateUserRef = value;
		}
	}
	private Guid _CreateUserRef;

	public static Field CreateUserRefMetadata => Metadata.Fields.Get("CreateUserRef"); 

	[Association(ThisKey = "CreateUserRef", OtherKey = "Ref", CanBeNull = true)]
	public global::Ragtime.Security.User? CreateUser
	{
		get
		{
			return CodeHelper.GetCached<global::Ragtime.Security.User?>(CreateUserRef, ref _CreateUser);
		}
		set
		{
			CodeHelper.SetCached(ref _CreateUser, value, a => CreateUserRef = a);
		}
	}
	private global::Ragtime.Security.User? _CreateUser;

	public string? CreateUserPresentation => Ragtime.Presentation.Service.Get(Guid.Parse("59326d0b-1eb1-4c24-944c-cd24c2206de4"), CreateUserRef, null);
	[Column("CreateDate", CanBeNull = false, DataType = DataType.DateTimeOffset)]
	[ColumnDeclaration(Name = "CreateDate", DataType = DataType.DateTimeOffset)]
	public DateTimeOffset CreateDate
	{
			get
			{
				return _CreateDate;
			}
		set
		{
			_CreateDate = value;
		}
	}
	private DateTimeOffset _CreateDate;

	public static Field CreateDateMetadata => Metadata.Fields.Get("CreateDate"); 

	[Column("ModifyUserRef", CanBeNull = false, DataType = DataType.Guid)]
	[ColumnDeclaration(Name = "ModifyUserRef", DataType = DataType.Guid)]
	public Guid ModifyUserRef
	{
			get
			{
				return _ModifyUserRef;
			}
		set
		{
			_ModifyUserRef = value;
		}
	}
	private Guid _ModifyUserRef;

	public static Field ModifyUserRefMetadata => Metadata.Fields.Get("ModifyUserRef"); 

	[Association(ThisKey = "ModifyUserRef", OtherKey = "Ref", CanBeNull = true)]
	public global::Ragtime.Security.User? ModifyUser
	{
		get
		{
			return CodeHelper.GetCached<global::Ragtime.Security.User?>(ModifyUserRef, ref _ModifyUser);
		}
		set
		{
			CodeHelper.SetCached(ref _ModifyUser, value, a => ModifyUserRef = a);
		}
	}
	private global::Ragtime.Security.User? _ModifyUser;

	public string? ModifyUserPresentation => Ragtime.Presentation.Service.Get(Guid.Parse("59326d0b-1eb1-4c24-944c-cd24c2206de4"), ModifyUserRef, null);
	[Column("ModifyDate", CanBeNull = false, DataType = DataType.DateTimeOffset)]
	[ColumnDeclaration(Name = "ModifyDate", DataType = DataType.DateTimeOffset)]
	public DateTimeOffset ModifyDate
	{
			get
			{
				return _ModifyDate;
			}
		set
		{
			_ModifyDate = value;
		}
	}
	private DateTimeOffset _ModifyDate;

	public static Field ModifyDateMetadata => Metadata.Fields.Get("ModifyDate"); 

	[Column("LookupText", CanBeNull = true, DataType = DataType.NVarChar)]
	[ColumnDeclaration(Name = "LookupText", DataType = DataType.NVarChar, Length = 1000, Null = true)]
	public string? LookupText
	{
			get
			{
				return _LookupText;
			}
		set
		{
			_LookupText = value;
		}
	}
	private string? _LookupText;

	public static Field LookupTextMetadata => Metadata.Fields.Get("LookupText"); 

	[Column("Id", CanBeNull = true, DataType = DataType.NVarChar)]
	[ColumnDeclaration(Name = "Id", DataType = DataType.NVarChar, Length = 50, Null = true)]
	public string? Id
	{
			get
			{
				return _Id;
			}
		set
		{
			_Id = value;
		}
	}
	private string? _Id;

	public static Field IdMetadata => Metadata.Fields.Get("Id"); 

	[Column("BookRef", CanBeNull = false, DataType = DataType.Guid)]
	[ColumnDeclaration(Name = "BookRef", DataType = DataType.Guid)]
	public Guid BookRef
	{
			get
			{
				return _BookRef;
			}
		set
		{
			_BookRef = value;
		}
	}
	private Guid _BookRef;

	public static Field BookRefMetadata => Metadata.Fields.Get("BookRef"); 

	[Association(ThisKey = "BookRef", OtherKey = "Ref", CanBeNull = true)]
	public Book? Book
	{
		get
		{
			return CodeHelper.GetCached<Book?>(BookRef, ref _Book);
		}
		set
		{
			CodeHelper.SetCached(ref _Book, value, a => BookRef = a);
		}
	}
	private Book? _Book;

	public string? BookPresentation => Ragtime.Presentation.Service.Get(Guid.Parse("e08617fd-9902-40bb-a609-dc2e9655797e"), BookRef, null);
	[Column("Title", CanBeNull = true, DataType = DataType.NVarChar)]
	[ColumnDeclaration(Name = "Title", DataType = DataType.NVarChar, Length = 250, Null = true)]
	public string? Title
	{
			get
			{
				return _Title;
			}
		set
		{
			_Title = value;
		}
	}
	private string? _Title;

	public static Field TitleMetadata => Metadata.Fields.Get("Title"); 

	[Column("ParentRef", CanBeNull = false, DataType = DataType.Guid)]
	[ColumnDeclaration(Name = "ParentRef", DataType = DataType.Guid)]
	public Guid ParentRef
	{
			get
			{
				return _ParentRef;
			}
		set
		{
			_ParentRef = value;
		}
	}
	private Guid _ParentRef;

	public static Field ParentRefMetadata => Metadata.Fields.Get("ParentRef"); 

	[Association(ThisKey = "ParentRef", OtherKey = "Ref", CanBeNull = true)]
	public Page? Parent
	{
		get
		{
			return CodeHelper.GetCached<Page?>(ParentRef, ref _Parent);
		}
		set
		{
			CodeHelper.SetCached(ref _Parent, value, a => ParentRef = a);
		}
	}
	private Page? _Parent;

	public string? ParentPresentation => Ragtime.Presentation.Service.Get(Guid.Parse("b0400f35-e6a1-4a5b-8733-bc7b493c8668"), ParentRef, null);
	[Column("Order", CanBeNull = false, DataType = DataType.Int32)]
	[ColumnDeclaration(Name = "Order", DataType = DataType.Int32)]
	public int Order
	{
			get
			{
				return _Order;
			}
		set
		{
			_Order = value;
		}
	}
	private int _Order;

	public static Field OrderMetadata => Metadata.Fields.Get("Order"); 

	[Column("ContentType", CanBeNull = false, DataType = DataType.Int16)]
	[ColumnDeclaration(Name = "ContentType", DataType = DataType.Int16)]
	public ContentType ContentType
	{
			get
			{
				return _ContentType;
			}
		set
		{
			_ContentType = value;
		}
	}
	private ContentType _ContentType;

	public static Field ContentTypeMetadata => Metadata.Fields.Get("ContentType"); 

	public string? ContentTypePresentation => Ragtime.Presentation.Service.Get(Guid.Parse("10765af0-032f-4fb6-a4b1-00c9a300b09f"), this.ContentType, null);

	[Column("ContentMimeType", CanBeNull = true, DataType = DataType.NVarChar)]
	[ColumnDeclaration(Name = "ContentMimeType", DataType = DataType.NVarChar, Length = 255, Null = true)]
	public string? PresentationMimeType
	{
			get
			{
				return _PresentationMimeType;
			}
		set
		{
			_PresentationMimeType = value;
		}
	}
	private string? _PresentationMimeType;

	public static Field PresentationMimeTypeMetadata => Metadata.Fields.Get("PresentationMimeType"); 

	[Column("Content", CanBeNull = true, DataType = DataType.VarBinary)]
	[ColumnDeclaration(Name = "Content", DataType = DataType.VarBinary, Length = 2147483647, Null = true)]
	public byte[]? PresentationBytes
	{
			get
			{
				return _PresentationBytes;
			}
		set
		{
			_PresentationBytes = value;
		}
	}
	private byte[]? _PresentationBytes;

	public static Field PresentationBytesMetadata => Metadata.Fields.Get("PresentationBytes"); 

	public string? Presentation64
	{
		get
		{
			if (GetHasValue(3)) return _Presentation64;
			SetHasValue(3);
			return _Presentation64;
		}
		set
		{
			_Presentation64 = value;
			SetHasValue(3);
		}
	}
	private string? _Presentation64;

	public static Field Presentation64Metadata => Metadata.Fields.Get("Presentation64"); 

	[Column("ContentSourceFileName", CanBeNull = true, DataType = DataType.NVarChar)]
	[ColumnDeclaration(Name = "ContentSourceFileName", DataType = DataType.NVarChar, Length = 255, Null = true)]
	public string? SourceFileName
	{
			get
			{
				return _SourceFileName;
			}
		set
		{
			_SourceFileName = value;
		}
	}
	private string? _SourceFileName;

	public static Field SourceFileNameMetadata => Metadata.Fields.Get("SourceFileName"); 

	[Column("ContentSourceMimeType", CanBeNull = true, DataType = DataType.NVarChar)]
	[ColumnDeclaration(Name = "ContentSourceMimeType", DataType = DataType.NVarChar, Length = 255, Null = true)]
	public string? SourceMimeType
	{
			get
			{
				return _SourceMimeType;
			}
		set
		{
			_SourceMimeType = value;
		}
	}
	private string? _SourceMimeType;

	public static Field SourceMimeTypeMetadata => Metadata.Fields.Get("SourceMimeType"); 

	[Column("ContentSourceBytes", CanBeNull = true, DataType = DataType.VarBinary)]
	[ColumnDeclaration(Name = "ContentSourceBytes", DataType = DataType.VarBinary, Length = 2147483647, Null = true)]
	public byte[]? SourceBytes
	{
			get
			{
				return _SourceBytes;
			}
		set
		{
			_SourceBytes = value;
		}
	}
	private byte[]? _SourceBytes;

	public static Field SourceBytesMetadata => Metadata.Fields.Get("SourceBytes"); 

	public string? Source64
	{
		get
		{
			if (GetHasValue(4)) return _Source64;
			SetHasValue(4);
			return _Source64;
		}
		set
		{
			_Source64 = value;
			SetHasValue(4);
		}
	}
	private string? _Source64;

	public static Field Source64Metadata => Metadata.Fields.Get("Source64"); 

	#endregion

	#region HasValue
	private BitVector32 _HasValue = new BitVector32();
	private bool GetHasValue(int flag) => _HasValue[1 << flag];
	private void SetHasValue(int flag, bool value = true) => _HasValue[1 << flag] = value;
	#endregion

	#region Queries
	public static ITable<Page> Table() => Database.GetTable<Page>();
	public static ITable<T> Table<T>() where T : Page => Database.GetTable<T>();
	public static ITable<Page> Table(bool withCalculatedFields) => Database.GetTable<Page>();

	public static IQueryable<Page> ApplyParameters(IQueryable<Page> data, Parameters parameters)
	{
		parameters.Complete();
		parameters.Validate();
		data = data.Where(parameters.GetFilter<Page>());
		if (!parameters.WithKilled)
			data = data.Where(_ => !_.Killed);
		return data;
	}

	public static RuleSet GetRuleSet(object _entity)
	{
		var entity = _entity as Page;
		var ruleSet = new RuleSet();
		if (entity != null)
		{
			foreach (var trait in entity.ΞTraits.GetActive(entity))
				ruleSet.Traits[trait.TypeId] = trait.GetRuleSet();
		}
		var stateFieldState = Ragtime.StateModel.ViewModel.GetState(entity, GetStateModel(entity), (int?)entity?._State, null, entity?.IsOldEdition ?? false);
		ruleSet._State = stateFieldState;
		if (stateFieldState.State?.ReadOnly ?? false)
			ruleSet.ReadOnly();
		ruleSet._State.Hidden = false;
		ruleSet._State.ReadOnly = true;
		if (stateFieldState.State?.Draft == false)
			ruleSet.TurnRecommendedIntoRequired();
		if (entity?.Killed ?? false)
			ruleSet.ReadOnly();
		else if (entity?.IsOldEdition ?? false)
			ruleSet.ReadOnly();
		else if (entity?.HasDraft ?? false)
			ruleSet.ReadOnly();
		if (stateFieldState.State?.Draft == false)
			ruleSet.TurnRecommendedIntoRequired();
		return ruleSet;
	}

	[GeneratedCode("Ragtime", "0")]
	public class RuleSet : Ragtime.ViewModel.IRuleSet
	{
		public Ragtime.ViewModel.FieldState Ref = new() { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
		public Ragtime.ViewModel.FieldState FamilyRef = new() { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
		public Ragtime.ViewModel.FieldState Presentation = new() { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
		public Ragtime.ViewModel.FieldState Hidden = new() { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
		public Ragtime.ViewModel.FieldState Log = new() { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
		[JsonIgnore]
		public Ragtime.ViewModel.FieldState Slaves = new() { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
		public Ragtime.ViewModel.FieldState Ver = new() { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
		public Ragtime.ViewModel.FieldState Killed = new() { ReadOnly = true, Hidden = true, Required = false, Recommended = false, Disabled = false };
		[JsonIgnore]
		public Ragtime.ViewModel.FieldState LabelThumbprint = new() { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
		public Ragtime.ViewModel.FieldState Edition = new() { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
		public Ragtime.ViewModel.FieldState CreateEditionDate = new() { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
		public Ragtime.ViewModel.FieldState CreateEditionUser = new() { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
		public Ragtime.ViewModel.FieldState IsOldEdition = new() { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
		public Ragtime.ViewModel.FieldState DraftRef = new() { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
		public Ragtime.ViewModel.FieldState HasDraft = new() { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
		public Ragtime.ViewModel.FieldState _State = new() { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
		public Ragtime.ViewModel.FieldState CreateUser = new() { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
		public Ragtime.ViewModel.FieldState CreateDate = new() { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
		public Ragtime.ViewModel.FieldState ModifyUser = new() { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
		public Ragtime.ViewModel.FieldState ModifyDate = new() { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
		[JsonIgnore]
		public Ragtime.ViewModel.FieldState LookupText = new() { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
		public Ragtime.ViewModel.FieldState Id = new() { ReadOnly = false, Hidden = false, Required = true, Recommended = true, Disabled = false };
		public Ragtime.ViewModel.FieldState Book = new() { ReadOnly = true, Hidden = false, Required = true, Recommended = true, Disabled = false };
		public Ragtime.ViewModel.FieldState Title = new() { ReadOnly = false, Hidden = false, Required = true, Recommended = true, Disabled = false };
		public Ragtime.ViewModel.FieldState Parent = new() { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
		public Ragtime.ViewModel.FieldState Order = new() { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
		public Ragtime.ViewModel.FieldState ContentType = new() { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
		public Ragtime.ViewModel.FieldState PresentationMimeType = new() { ReadOnly = true, Hidden = true, Required = false, Recommended = false, Disabled = false };
		public Ragtime.ViewModel.FieldState PresentationBytes = new() { ReadOnly = true, Hidden = true, Required = false, Recommended = false, Disabled = false };
		public Ragtime.ViewModel.FieldState Presentation64 = new() { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
		public Ragtime.ViewModel.FieldState SourceFileName = new() { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
		public Ragtime.ViewModel.FieldState SourceMimeType = new() { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
		[JsonIgnore]
		public Ragtime.ViewModel.FieldState SourceBytes = new() { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
		public Ragtime.ViewModel.FieldState Source64 = new() { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
		public readonly Dictionary<Guid, Ragtime.ViewModel.IRuleSet> Traits = new Dictionary<Guid, Ragtime.ViewModel.IRuleSet>();

		public void ForEach(Action<Ragtime.ViewModel.FieldState> action)
		{
			if (action == null)
				return;
			action(Ref);
			action(FamilyRef);
			action(Presentation);
			action(Hidden);
			action(Log);
			action(Ver);
			action(Killed);
			action(Edition);
			action(CreateEditionDate);
			action(CreateEditionUser);
			action(IsOldEdition);
			action(DraftRef);
			action(HasDraft);
			action(_State);
			action(CreateUser);
			action(CreateDate);
			action(ModifyUser);
			action(ModifyDate);
			action(Id);
			action(Book);
			action(Title);
			action(Parent);
			action(Order);
			action(ContentType);
			action(PresentationMimeType);
			action(PresentationBytes);
			action(Presentation64);
			action(SourceFileName);
			action(SourceMimeType);
			action(Source64);
			foreach (var traitRuleSet in Traits.Values)
				traitRuleSet.ForEach(action);
		}

		public void ReadOnly() => ForEach(a => a.ReadOnly = true);

		public void TurnRecommendedIntoRequired() => ForEach(a =>
		{
			if (a.Recommended == true)
				a.Required = true;
		});
	}

	[DataService.Service("Ragtime.Doc.Dynamic.Page")]
	internal class ΞDataServiceΞ
	{
		[DataService.Method]
		public static void Queryb0400f35e6a14a5b8733bc7b493c8668(DataService.Call call)
		{
			var records = PermittedRecords().Where(call.TryGetParam<DynamicFilter<Page>>("filter")).ToArray();
			call.SetResult(records, new SerializerSettings(false, true, default, false, false, true, false, default, null, default, null));
		}
	}

	[Metadata.Metadata(typeof(Page), "Parameters", true)]
	public class Parameters : Ragtime.Data.Parameters
	{
		public static Metadata.Parameter.Collection Metadata => Page.Metadata.Parameters; 

		public bool WithKilled { get; set; }
		public static Metadata.Parameter WithKilledMetadata => Metadata.Get("WithKilled"); 

		public override void Complete()
		{
			if (!HasValue(nameof(WithKilled))) WithKilled = false;
		}

		public override void Validate()
		{
			ValidateRequired(Metadata);
		}

		public TableViewer.TableFilter GetFilter<T>()
		{
			return GetFilter<T>(Metadata);
		}
	}
	#endregion

	#region MakeNew
	public Page() { }

	public void MakeNew()
	{
		BeforeMakeNew.Delegate?.Invoke(this);
		var createFromRef = Ref;
		Ref = Guid.Empty;
		FamilyRef = Guid.Empty;
		Killed = false;
		OnMakeNew.Delegate?.Invoke(this, createFromRef);
	}
	#endregion

	#region Records
	public static IQueryable<Page> Records(bool withKilled, bool withHidden)
	{
		IQueryable<Page> data = Table(true);
		if (!withKilled) data = data.Where(_ => !_.Killed);
		if (!withHidden) data = data.Where(_ => !_.Hidden);
		return data;
	}
	public static IQueryable<Page> Records()
	{
		return Records(false, false);
	}
	public static IQueryable<Page> Records(bool withKilled)
	{
		return Records(withKilled, false);
	}
	#endregion

	#region Presentation
	public void GeneratePresentation()
	{
		Presentation = null;
		if (Presentation == null || Presentation == "") Presentation = Title ?? "";
	}
	public static string PresentationOf(Guid @ref, string defaultValue = "(неизвестно)") => Ragtime.Presentation.Service.Get(Guid.Parse("b0400f35-e6a1-4a5b-8733-bc7b493c8668"), @ref, null) ?? defaultValue;

	[Runtime.Init]
	private static void ΞPresentationInitΞ()
	{
		var typeId = Guid.Parse("b0400f35-e6a1-4a5b-8733-bc7b493c8668");

		OnMakeNew.Add((Page e, Guid sourceRef) => e.Presentation = null, nameof(Presentation), new[] { "Numerator" });
		OnComplete.Add((Page e) => e.GeneratePresentation(), nameof(Presentation), new[] { "Numerator" });
		Ragtime.Presentation.Service.RegisterProvider(typeId, RefObject.Presentation.Provider);
		AfterStore.Add((Page e) => RefObject.Record.Update(e), nameof(Presentation), new[] { "Numerator" });
		AfterDelete.Add((Guid @ref, Func<Page> getOld) => RefObject.Record.Update(typeId, @ref), nameof(Presentation), new[] { "Numerator" });
	}
	#endregion

	#region Storage
	public static Page Get(Guid @ref, bool withTableParts = false)
	{
		Page page = TryGet(@ref, withTableParts);
		OperationError.ThrowIf(page == null, "C549B6378222.Page", $"{nameof(Page)} не найден.Ref={@ref}");
		return page!;
	}

	public static Page TryGet(Guid @ref, bool withTableParts = false)
	{
		Page page = Records(true, true).Where(_ => _.Ref == @ref).FirstOrDefault()!;
		if (page != null && withTableParts)
			page.LoadTableParts();
		return page!;
	}

	public void Write()
	{
		using (var transaction = Database.Current.EnterTransaction(IsolationLevel.Unspecified))
		{
			Complete();
			Calculate();
			Validate();
			Store();
			transaction.Commit();
		}
	}

	public static void Write(IEnumerable<Page> records)
	{
		using (var transaction = Database.Current.EnterTransaction(IsolationLevel.Unspecified))
		{
			foreach (var item in records)
			{
				item.Complete();
				item.Calculate();
				item.Validate();
			}
			Store(records);
			transaction.Commit();
		}
	}

	public void Complete()
	{
		Ver = Guid.NewGuid();
		OnComplete.Delegate?.Invoke(this);
		DoComplete();
		ApplyRules();
		if (FamilyRef.IsNullOrEmpty()) FamilyRef = Ref;
	}

	private void DoComplete()
	{
		UpdateContent();
	}
	public IEnumerable<string> Calculate(IEnumerable<string>? sources = null)
	{
		var result = new HashSet<string>();
		Action<IEnumerable<string>> save = (IEnumerable<string> value) =>
		{
			foreach (var path in value)
				result.Add(path);
		};
		OnCalculate.Delegate?.Invoke(this, sources, save);
		return result;
	}

	public void Validate()
	{
		Page? old = null;
		Func<Page?> getOld = () => 
		{
			if (old == null && Ref != Guid.Empty)
			{
				using (Database.UseMarsClone())
				{
					old = Page.TryGet(Ref);
				}
			}
			return old;
		};
		EntityDiff? diff = null;
		Func<EntityDiff> getDiff = () =>
		{
			if (diff == null)
				diff = new Diff().Get((Page?)getOld(), this);
			return diff;
		};
		var fieldsRuleSet = GetRuleSet(this);
		string location = $"Документ" + (Presentation == null ? "" : $".\n({Presentation})");
		ApplicationError.ThrowIf(fieldsRuleSet.Ref.Required == true && Ref.IsNullOrEmpty(), () => $"Поле 'Ссылка': значение не указано. Расположение: {location}");
		ApplicationError.ThrowIf(fieldsRuleSet.FamilyRef.Required == true && FamilyRef.IsNullOrEmpty(), () => $"Поле 'FamilyRef': значение не указано. Расположение: {location}");
		ApplicationError.ThrowIf(fieldsRuleSet.Presentation.Required == true && (Presentation?.Trim() ?? "") == "", () => $"Поле 'Заголовок': значение не указано. Расположение: {location}");
		ApplicationError.ThrowIf(fieldsRuleSet.Hidden.Required == true && Hidden.IsNullOrEmpty(), () => $"Поле 'Признак скрытой записи': значение не указано. Расположение: {location}");
		ApplicationError.ThrowIf(fieldsRuleSet.Ver.Required == true && Ver.IsNullOrEmpty(), () => $"Поле 'Ver': значение не указано. Расположение: {location}");
		ApplicationError.ThrowIf(fieldsRuleSet.Killed.Required == true && Killed.IsNullOrEmpty(), () => $"Поле 'Удалено': значение не указано. Расположение: {location}");
		ApplicationError.ThrowIf(fieldsRuleSet.LabelThumbprint.Required == true && LabelThumbprint.IsNullOrEmpty(), () => $"Поле 'Отпечаток ярлыка безопасности': значение не указано. Расположение: {location}");
		ApplicationError.ThrowIf(fieldsRuleSet.Edition.Required == true && Edition.IsNullOrEmpty(), () => $"Поле 'Редакция': значение не указано. Расположение: {location}");
		ApplicationError.ThrowIf(fieldsRuleSet.CreateEditionDate.Required == true && CreateEditionDate.IsNullOrEmpty(), () => $"Поле 'Дата создания редакции': значение не указано. Расположение: {location}");
		ApplicationError.ThrowIf(fieldsRuleSet.CreateEditionUser.Required == true && CreateEditionUserRef.IsNullOrEmpty(), () => $"Поле 'Кто создал редакцию': значение не указано. Расположение: {location}");
		ApplicationError.ThrowIf(fieldsRuleSet.DraftRef.Required == true && DraftRef.IsNullOrEmpty(), () => $"Поле 'Ссылка на черновик': значение не указано. Расположение: {location}");
		ApplicationError.ThrowIf(fieldsRuleSet.HasDraft.Required == true && HasDraft.IsNullOrEmpty(), () => $"Поле 'Есть черновик': значение не указано. Расположение: {location}");
		ApplicationError.ThrowIf(fieldsRuleSet.CreateUser.Required == true && CreateUserRef.IsNullOrEmpty(), () => $"Поле 'Кто создал': значение не указано. Расположение: {location}");
		ApplicationError.ThrowIf(fieldsRuleSet.CreateDate.Required == true && CreateDate.IsNullOrEmpty(), () => $"Поле 'Дата создания': значение не указано. Расположение: {location}");
		ApplicationError.ThrowIf(fieldsRuleSet.ModifyUser.Required == true && ModifyUserRef.IsNullOrEmpty(), () => $"Поле 'Кто изменил': значение не указано. Расположение: {location}");
		ApplicationError.ThrowIf(fieldsRuleSet.ModifyDate.Required == true && ModifyDate.IsNullOrEmpty(), () => $"Поле 'Дата изменения': значение не указано. Расположение: {location}");
		ApplicationError.ThrowIf(fieldsRuleSet.LookupText.Required == true && (LookupText?.Trim() ?? "") == "", () => $"Поле 'LookupText': значение не указано. Расположение: {location}");
		ApplicationError.ThrowIf(fieldsRuleSet.Id.Required == true && (Id?.Trim() ?? "") == "", () => $"Поле 'Код': значение не указано. Расположение: {location}");
		ApplicationError.ThrowIf(fieldsRuleSet.Book.Required == true && BookRef.IsNullOrEmpty(), () => $"Поле 'Книга': значение не указано. Расположение: {location}");
		ApplicationError.ThrowIf(fieldsRuleSet.Title.Required == true && (Title?.Trim() ?? "") == "", () => $"Поле 'Заголовок': значение не указано. Расположение: {location}");
		ApplicationError.ThrowIf(fieldsRuleSet.Parent.Required == true && ParentRef.IsNullOrEmpty(), () => $"Поле 'Родительская страница': значение не указано. Расположение: {location}");
		ApplicationError.ThrowIf(fieldsRuleSet.Order.Required == true && Order.IsNullOrEmpty(), () => $"Поле 'Порядок следования в дереве': значение не указано. Расположение: {location}");
		ApplicationError.ThrowIf(fieldsRuleSet.PresentationMimeType.Required == true && (PresentationMimeType?.Trim() ?? "") == "", () => $"Поле 'PresentationMimeType': значение не указано. Расположение: {location}");
		ApplicationError.ThrowIf(fieldsRuleSet.PresentationBytes.Required == true && PresentationBytes == null, () => $"Поле 'PresentationBytes': значение не указано. Расположение: {location}");
		ApplicationError.ThrowIf(fieldsRuleSet.SourceFileName.Required == true && (SourceFileName?.Trim() ?? "") == "", () => $"Поле 'Имя файла': значение не указано. Расположение: {location}");
		ApplicationError.ThrowIf(fieldsRuleSet.SourceMimeType.Required == true && (SourceMimeType?.Trim() ?? "") == "", () => $"Поле 'Тип файла': значение не указано. Расположение: {location}");
		ApplicationError.ThrowIf(fieldsRuleSet.SourceBytes.Required == true && SourceBytes == null, () => $"Поле 'SourceBytes': значение не указано. Расположение: {location}");
		OnValidate.Delegate?.Invoke(this, getOld, getDiff);
		DoValidate(getOld, getDiff);
	}
	private void DoValidate(Func<Page?> getOld, Func<EntityDiff> getDiff)
	{
		if (ParentRef != Guid.Empty && ParentRef == Ref)
			throw new OperationError("BC829E56BF4D", $"ParentRef == Ref");
		var dup = Records().Where(_ => _.Id == Id).Where(_ => _.FamilyRef != FamilyRef).FirstOrDefault();
		if (dup != null)
			throw new ApplicationError($"Неуникальный код страницы: \u0027{Id}\u0027. Другая страница с таким же кодом: \u0027{dup.Presentation}\u0027");
	}

	public void ApplyRules()
	{
		if (Ref.IsNullOrEmpty()) Ref = DbId.New();
		if (Presentation != null && Presentation.Length > 255) Presentation = Presentation.Substring(0, 255);
		if (LookupText != null && LookupText.Length > 1000) LookupText = LookupText.Substring(0, 1000);
		if (Title != null && Title.Length > 250) Title = Title.Substring(0, 250);
		LabelThumbprint = Guard.CreateLabel(this);
		OnApplyRules.Delegate?.Invoke(this);
	}
	public void Store()
	{
		using (var transaction = Database.Current.EnterTransaction(IsolationLevel.Unspecified))
		{
			ΞPreStore();
			BeforeStore.Delegate?.Invoke(this);
			Database.InsertOrReplace(this);
			WriteLog();
			AfterStore.Delegate?.Invoke(this);
			DoAfterStore();
			transaction.Commit();
		}
		Signal.Notify(Metadata.Id, FamilyRef, Ver);
	}

	private void DoAfterStore()
	{
		ClearCache();
		if (IsActive)
			Indexer.Update(this);
		else
			Indexer.Remove(Ref);
	}

	public static void Store(IEnumerable<Page> records)
	{
		using (var transaction = Database.Current.EnterTransaction(IsolationLevel.Unspecified))
		{
			foreach (var item in records)
			{
				item.ΞPreStore();
				BeforeStore.Delegate?.Invoke(item);
			}
			Database.Merge(records);
			WriteLog(records);
			foreach (var item in records)
			{
				AfterStore.Delegate?.Invoke(item);
				item.DoAfterStore();
			}
			transaction.Commit();
		}
		foreach (var item in records)
			Signal.Notify(item.GetMetadata().Id, item.FamilyRef, item.Ver);
	}
	private void ΞPreStore()
	{
		string location = $"Документ" + (Presentation == null ? "" : $".\n({Presentation})");
		if (Presentation != null && Presentation.Length > 255) Presentation = Presentation.Substring(0, 255);
		if (LookupText != null && LookupText.Length > 1000) LookupText = LookupText.Substring(0, 1000);
		ApplicationError.ThrowIf(Id != null && Id.Length > 50, () => $"Поле 'Код' слишком длинное. Расположение: {location}");
		if (Title != null && Title.Length > 250) Title = Title.Substring(0, 250);
		ApplicationError.ThrowIf(PresentationMimeType != null && PresentationMimeType.Length > 255, () => $"Поле 'PresentationMimeType' слишком длинное. Расположение: {location}");
		ApplicationError.ThrowIf(SourceFileName != null && SourceFileName.Length > 255, () => $"Поле 'Имя файла' слишком длинное. Расположение: {location}");
		ApplicationError.ThrowIf(SourceMimeType != null && SourceMimeType.Length > 255, () => $"Поле 'Тип файла' слишком длинное. Расположение: {location}");
	}
	public static void Delete(Guid @ref)
	{
		Page old;
		using (Database.UseMarsClone())
		{
			old = TryGet(@ref)!;
		}
		Delete(@ref, () => old);
	}

	private static void Delete(Guid @ref, Func<Page> getOld)
	{
		using (var transaction = Database.Current.EnterTransaction(IsolationLevel.Unspecified))
		{
			BeforeDelete.Delegate?.Invoke(@ref, getOld);
			_Delete(@ref);
			AfterDelete.Delegate?.Invoke(@ref, getOld);
			transaction.Commit();
		}
	}

	private static void _Delete(Guid @ref)
	{
		Table()
			.Where(_ => _.Ref == @ref)
			.Delete();
		Indexer.Remove(@ref);
	}

	void Ragtime.RefObject.IRefObject._Delete() => _Delete(Ref);

	public void Delete() => Delete(Ref, () => this);

	public void Kill()
	{
		using (var transaction = Database.Current.EnterTransaction(IsolationLevel.Unspecified))
		{
			BeforeKill.Delegate?.Invoke(this);
			Killed = true;
			Store();
			AfterKill.Delegate?.Invoke(this);
			transaction.Commit();
		}
	}

	public void Revive()
	{
		OperationError.ThrowIf(!Killed, "407823092DCC", "Запись не помечена как удаленная");
		using (var transaction = Database.Current.EnterTransaction(IsolationLevel.Unspecified))
		{
			BeforeRevive.Delegate?.Invoke(this);
			Killed = false;
			Write();
			AfterRevive.Delegate?.Invoke(this);
			transaction.Commit();
		}
	}

	public void Present()
	{
	}

	public void WriteLog()
	{
		Ragtime.RefObject.Log.CodeHelper.WriteLog(this);
	}

	public static void WriteLog(IEnumerable<Page> records)
	{
		Ragtime.RefObject.Log.CodeHelper.WriteLog(records, Metadata);
	}

	public void AddLog(Ragtime.Log logRecord) => Ragtime.RefObject.Log.CodeHelper.AddLog(this, logRecord);
	public Ragtime.Log AddLog(Action<Ragtime.Log> init) => Ragtime.RefObject.Log.CodeHelper.AddLog(this, init);
	public Ragtime.Log[] GetLog(string? op = null) => Ragtime.RefObject.Log.CodeHelper.GetLog(this, op);

	[Runtime.Init]
	public static void ΞHistoryInitΞ()
	{
		BeforeKill += e => e.AddLog(Ragtime.RefObject.Log.Killed());
		BeforeRevive += e => e.AddLog(Ragtime.RefObject.Log.Revived());
		OnMakeNew += (e, sourceRef) =>
		{
			e.CreateUserRef = Guid.Empty;
			e.CreateDate = default;
			e.ModifyUserRef = Guid.Empty;
			e.ModifyDate = default;
		};
		OnComplete += e =>
		{
			if (e.Ref.IsNullOrEmpty())
			{
				e.CreateUserRef = global::Ragtime.Security.User.Current.Ref;
				e.CreateDate = DateUtils.ClientNow;
			}
			e.ModifyUserRef = global::Ragtime.Security.User.Current.Ref;
			e.ModifyDate = DateUtils.ClientNow;
		};
	}

	#endregion

	#region TableParts
	public IEnumerable<object> GetTablePart(string name)
	{
		switch (name)
		{
			default: throw new OperationError("18E98E730B62", $"Табличная часть не найдена: {name}");
		}
	}

	public void RemoveEmptyLinesFromTableParts()
	{

	}

	public void LoadTableParts()
	{
	}

	public void LinkTableParts(bool finalize)
	{
	}
	#endregion

	#region Diff
	public class Diff
	{
		private EntityDiff.Builder _Result = new EntityDiff.Builder();
		public EntityDiff Get(Page a, Page b)
		{
			ComparePage(a, b);
			return _Result.Build();
		}

		private bool ComparePage(Page a, Page b)
		{
			var different = false;
			different |= _Result.Set(Page.Metadata.Fields.GetGetter(nameof(Page.Ref)), a.Ref != b.Ref);
			different |= _Result.Set(Page.Metadata.Fields.GetGetter(nameof(Page.FamilyRef)), a.FamilyRef != b.FamilyRef);
			different |= _Result.Set(Page.Metadata.Fields.GetGetter(nameof(Page.Presentation)), a.Presentation != b.Presentation);
			different |= _Result.Set(Page.Metadata.Fields.GetGetter(nameof(Page.Hidden)), a.Hidden != b.Hidden);
			different |= _Result.Set(Page.Metadata.Fields.GetGetter(nameof(Page.Ver)), a.Ver != b.Ver);
			different |= _Result.Set(Page.Metadata.Fields.GetGetter(nameof(Page.Killed)), a.Killed != b.Killed);
			different |= _Result.Set(Page.Metadata.Fields.GetGetter(nameof(Page.LabelThumbprint)), a.LabelThumbprint != b.LabelThumbprint);
			different |= _Result.Set(Page.Metadata.Fields.GetGetter(nameof(Page.Edition)), a.Edition != b.Edition);
			different |= _Result.Set(Page.Metadata.Fields.GetGetter(nameof(Page.CreateEditionDate)), a.CreateEditionDate != b.CreateEditionDate);
			different |= _Result.Set(Page.Metadata.Fields.GetGetter(nameof(Page.CreateEditionUserRef)), a.CreateEditionUserRef != b.CreateEditionUserRef);
			different |= _Result.Set(Page.Metadata.Fields.GetGetter(nameof(Page.DraftRef)), a.DraftRef != b.DraftRef);
			different |= _Result.Set(Page.Metadata.Fields.GetGetter(nameof(Page.HasDraft)), a.HasDraft != b.HasDraft);
			different |= _Result.Set(Page.Metadata.Fields.GetGetter(nameof(Page._State)), a._State != b._State);
			different |= _Result.Set(Page.Metadata.Fields.GetGetter(nameof(Page.CreateUserRef)), a.CreateUserRef != b.CreateUserRef);
			different |= _Result.Set(Page.Metadata.Fields.GetGetter(nameof(Page.CreateDate)), a.CreateDate != b.CreateDate);
			different |= _Result.Set(Page.Metadata.Fields.GetGetter(nameof(Page.ModifyUserRef)), a.ModifyUserRef != b.ModifyUserRef);
			different |= _Result.Set(Page.Metadata.Fields.GetGetter(nameof(Page.ModifyDate)), a.ModifyDate != b.ModifyDate);
			different |= _Result.Set(Page.Metadata.Fields.GetGetter(nameof(Page.LookupText)), a.LookupText != b.LookupText);
			different |= _Result.Set(Page.Metadata.Fields.GetGetter(nameof(Page.Id)), a.Id != b.Id);
			different |= _Result.Set(Page.Metadata.Fields.GetGetter(nameof(Page.BookRef)), a.BookRef != b.BookRef);
			different |= _Result.Set(Page.Metadata.Fields.GetGetter(nameof(Page.Title)), a.Title != b.Title);
			different |= _Result.Set(Page.Metadata.Fields.GetGetter(nameof(Page.ParentRef)), a.ParentRef != b.ParentRef);
			different |= _Result.Set(Page.Metadata.Fields.GetGetter(nameof(Page.Order)), a.Order != b.Order);
			different |= _Result.Set(Page.Metadata.Fields.GetGetter(nameof(Page.ContentType)), a.ContentType != b.ContentType);
			different |= _Result.Set(Page.Metadata.Fields.GetGetter(nameof(Page.PresentationMimeType)), a.PresentationMimeType != b.PresentationMimeType);
			different |= _Result.Set(Page.Metadata.Fields.GetGetter(nameof(Page.PresentationBytes)), a.PresentationBytes != b.PresentationBytes && !(a.PresentationBytes != null && b.PresentationBytes != null && a.PresentationBytes.SequenceEqual(b.PresentationBytes)));
			different |= _Result.Set(Page.Metadata.Fields.GetGetter(nameof(Page.SourceFileName)), a.SourceFileName != b.SourceFileName);
			different |= _Result.Set(Page.Metadata.Fields.GetGetter(nameof(Page.SourceMimeType)), a.SourceMimeType != b.SourceMimeType);
			different |= _Result.Set(Page.Metadata.Fields.GetGetter(nameof(Page.SourceBytes)), a.SourceBytes != b.SourceBytes && !(a.SourceBytes != null && b.SourceBytes != null && a.SourceBytes.SequenceEqual(b.SourceBytes)));
			return different;
		}

		private bool ComparePage(IReadOnlyList<Page> a, IReadOnlyList<Page> b)
		{
			var different = false;
			if (object.ReferenceEquals(a, b)) different = false;
			else if (a == null || b == null) different = true;
			else if (a.Count != b.Count) different = true;
			else
			{
				for (int i = 0; i < a.Count; i++)
				{
					if (ComparePage(a[i], b[i]))
					{
						different = true;
						break;
					}
				}
			}
			return _Result.Set(Metadata, different);
		}
	}
	#endregion

	#region Reposting

	public static void _Repost(Guid @ref, bool ignoreTotals) => new Reposter(@ref, ignoreTotals).Run();

	private class Reposter : Ragtime.RefObject.ReposterBase<Page, Motions>
	{
		bool _IgnoreTotals;
		public Reposter(Guid @ref, bool ignoreTotals) : base(@ref)
		{
			_IgnoreTotals = ignoreTotals;
		}

		protected override Motions DoMotion(Page instance, string transitionName, DateTimeOffset moment, Guid userRef, Guid transitionRef, IEnumerable<Motions> written)
		{
			var stateModel = Page.GetStateModel(instance);
			var transition = new TransitionInstance(stateModel.GetTransition(transitionName, false));
			var motion = new Motions(instance, moment, userRef, transition, written);

			switch (transitionName)
			{
				case "Activate": break;
				case "BackToDraft": break;
				case "Archive": break;
				case "BackToActive": break;
			}
			return motion;
		}

		protected override void Write(IEnumerable<Motions> motions)
		{
		}
	}

	public interface IMotions
	{
		Page Owner { get; }
		DateTimeOffset Moment { get; }
		Guid UserRef { get; }
		Guid TransitionRef { get; }
	}

	private class Motions : IMotions
	{
		public Motions(Page owner, StateModel.TransitionInstance transition)
		{
			Transition = transition;
			Owner = owner;
			Moment = DataService.Context.GetMoment();
			UserRef = global::Ragtime.Security.User.Current.Ref;
		}

		public Motions(Page instance, DateTimeOffset moment, Guid userRef, StateModel.TransitionInstance transition, IEnumerable<Motions> written)
		{
			Owner = instance;
			Moment = moment;
			UserRef = userRef;
			Transition = transition;
		}

		public Page Owner { get; set; }
		public DateTimeOffset Moment { get; set; }
		public Guid UserRef { get; set; }
		public StateModel.TransitionInstance Transition { get; set; }
		public Guid TransitionRef => Transition.TransitionRef;

		public void Write()
		{
		}
	}

	public static IEnumerable<DbService.Job> _GetRecalcTotalsJobs()
	{
		yield break;
	}
	#endregion

	#region Folder
	bool IRefObject.IsFolder 
	{ 
		get { return false; } 
		set { } 
	}
	#endregion

	#region FullTextLookup
	public void GenerateLookupText()
	{
		var text = new FullTextBuilder();
		text.Add(Presentation, false);
		LookupText = text.Build();
	}

	[Runtime.Init]
	public static void ΞFullTextLookupInitΞ()
	{
		OnMakeNew.Add((Page e, Guid sourceRef) => e.LookupText = null, "FullText", new[] { nameof(Presentation) });
		OnComplete.Add((Page e) =>
			{
				e.GenerateLookupText();
			}, "FullText", new[] { nameof(Presentation) });
	}
	#endregion

	#region Traits
	private Traits ΞTraits;
	public T GetTrait<T>(bool create = false) where T : ITrait => ΞTraits.Get<T>(this, create, false);
	public IEnumerable<ITrait> GetTraits() => ΞTraits.GetActive(this);
	public void SetTrait<T>(T value) where T : ITrait => ΞTraits.Set(this, value);
	public void RemoveTrait<T>() => ΞTraits.Remove<T>();
	ref Traits IRefObject.Traits => ref ΞTraits;
	public static void OnQueryTrait<T>(Func<Page, T> handler) where T : ITrait => Traits.SetQueryTraitHandle(typeof(Page), typeof(T), a => handler(a as Page)!);

	[Runtime.Init]
	public static void ΞTraitsInitΞ()
	{
		var type = typeof(Page);
		if (!Trait.Exists(type)) return;
		BeforeMakeNew += e => e.ΞTraits.GetAll(e, true);
		OnMakeNew += (owner, sourceRef) => Trait.CodeHelper.MakeNew(owner, sourceRef);
		OnComplete += owner => Trait.CodeHelper.Complete(owner);
		OnCalculate += (owner, sources, result) => Trait.CodeHelper.Calculate(owner, sources, result);
		OnValidate += (owner, getOld, getDiff) => Trait.CodeHelper.Validate(owner);
		OnApplyRules += owner => Trait.CodeHelper.ApplyRules(owner);
		BeforeStore += owner => Trait.CodeHelper.BeforeStore(owner);
		AfterStore += owner => Trait.CodeHelper.Store(owner);
		BeforeDelete += (ownerRef, getOld) => Trait.CodeHelper.BeforeDelete(type, ownerRef, () => getOld());
		AfterDelete += (ownerRef, getOld) => Trait.CodeHelper.Delete(type, ownerRef, () => getOld());
		BeforeKill += owner => Trait.CodeHelper.BeforeKill(owner);
		AfterKill += owner => Trait.CodeHelper.AfterKill(owner);
		BeforeRevive += owner => Trait.CodeHelper.BeforeRevive(owner);
		AfterRevive += owner => Trait.CodeHelper.AfterRevive(owner);
	}
	#endregion

	#region Slaves
	public static IEnumerable<IRefObject> GetSlaves(Guid masterTypeId, Guid masterRef)
	{
		return null!;
	}

	public static Guid[] GetSlaveRefs(Guid masterTypeId, Guid masterRef)
	{
		return null!;
	}

	public static TypedRef GetMaster(Guid @ref)
	{
		return new TypedRef();
	}

	[Runtime.Init]
	private static void ΞSlavesInitΞ()
	{
		AfterStore.Add(e =>
		{
			if (e.GetHasValue(1))
				Ragtime.RefObject.Slaves.CodeHelper.StoreSlaves(e.Slaves, e.Ref);
		});
		AfterDelete.Add((@ref, getOld) =>
		{
			Ragtime.RefObject.Slaves.CodeHelper.DeleteSlaves<Page>(Metadata.Id, @ref);
		});
		AfterKill.Add(e =>
		{
			Ragtime.RefObject.Slaves.CodeHelper.KillSlaves<Page>(Metadata.Id, e.Ref);
			e._Slaves = null!;
			e.SetHasValue(1, false);
		});
		AfterRevive.Add(e =>
		{
			Ragtime.RefObject.Slaves.CodeHelper.ReviveSlaves<Page>(Metadata.Id, e.Ref);
			e._Slaves = null!;
			e.SetHasValue(1, false);
		});
		BeforeMakeNew.Add(e =>
		{
			e.Slaves = e.Slaves;
		});
		OnMakeNew.Add((e, sourceRef) =>
		{
			foreach (var slave in e.Slaves)
				slave.MakeNew();
		});
	}
	#endregion

	#region ImportExport
	Metadata.IMetadataObject Ragtime.ImportExport.IExportable.Metadata => Metadata;
	string Ragtime.ImportExport.IExportable.GetKey() => $"{Metadata.FullName}[{Ref}]";
	string Ragtime.ImportExport.IExportable.Title => Metadata.Ui.Caption + " - " + Presentation;
	void Ragtime.ImportExport.IExportable.Validate() => Ragtime.RefObject.ImportExport.CodeHelper.ExportValidate(this);
	IEnumerable<Ragtime.ImportExport.IExportable> Ragtime.ImportExport.IExportable.GetSlaves() => Slaves.Cast<Ragtime.ImportExport.IExportable>();
	string Ragtime.ImportExport.IImportable.GetKey() => $"{Metadata.FullName}[{Ref}]";
	string Ragtime.ImportExport.IImportable.Title => Metadata.Ui.Caption + " - " + Presentation;
	bool Ragtime.ImportExport.IImportable.Prepare(JObject data) => Ragtime.RefObject.ImportExport.CodeHelper.ImportPrepare(this, data);
	void Ragtime.ImportExport.IImportable.Write() => Write();
	void Ragtime.ImportExport.IImportable.Delete(JObject data) => Ragtime.RefObject.ImportExport.CodeHelper.ImportDelete(this, data);
	#endregion

	#region StateModel
	public static Event<RefObject.TransitionEventHandler<Page>> OnTransition = new();

	public void ExecuteTransition(string @name, string? @comment = null, bool @checkPermission = false, Func<Metadata.Transition, bool>? checkTransition = null)
	{
		var stateModel = GetStateModel(this);
		var stateInstance = stateModel.GetState((int)this._State);
		var transition = stateModel.GetTransition(@name, true);
		var transitionInstance = new StateModel.TransitionInstance(transition);
		var toState = transition.ToState;
		var transitionResult = new StateModel.TransitionResult(transition);

		stateModel.IsValidTransition(stateInstance, transition, true);
		if (checkTransition != null && !checkTransition(transition))
			return;
		using (var transaction = Database.Current.EnterTransaction(IsolationLevel.Unspecified))
		{
			if (stateInstance.Draft && !toState.Draft)
			{
				DoBeforeLeaveDraft();
				Ragtime.RefObject.Edition.CodeHelper.LeaveDraft(this);
			}
			var builtIn = stateModel.GetBuiltInTransition(transition);
			if (builtIn != null)
			{
				var motions = new Motions(this, transitionInstance);
				switch (builtIn.Name)
				{
					case "Activate":
						break;
					case "BackToDraft":
						break;
					case "Archive":
						break;
					case "BackToActive":
						break;
				}
				motions.Write();
			}
			if (transition.IsUser)
			{
			}
			_State = (PageState)toState.Value;
			AddLog(Ragtime.StateModel.Log.SuccessTransition(transitionInstance.TransitionRef, transition, builtIn, global::Ragtime.Security.User.Current.Ref, comment));
			Write();
			if (builtIn != null)
			{
				switch (builtIn.Name)
				{
					case "Activate":
						break;
					case "BackToDraft":
						break;
					case "Archive":
						break;
					case "BackToActive":
						break;
				}
			}
			if (!stateInstance.Draft && toState.Draft)
			{
				Ragtime.RefObject.Edition.CodeHelper.EnterDraft(this, false);
				DoAfterEnterDraft();
			}
			if (!transitionResult.Success)
				throw new TransitionFailedException(transitionResult.ErrorMessage!, transition);
			OnTransition.Delegate?.Invoke(this, transition);
			transaction.Commit();
		}
	}

	public void ProcessFailedTransition(TransitionFailedException error)
	{
		bool doThrow = true;
		if (doThrow)
			throw error;
	}

	int IHasStateModel._State { get => ((int)_State); set => _State = (PageState)value; }
	Metadata.StateModel IHasStateModel.GetStateModel() => GetStateModel(this);
	public PageState State() => (PageState)((int)this._State & 0xFF);

	public bool IsActive => State() == PageState.Active;

	public bool IsDraft => (GetStateModel().GetState((int)_State, false)?.Draft ?? false);

	public string StateCaption => GetStateModel().States.Get((int)_State).Ui.Caption;

	public static Metadata.StateModel GetStateModel() => GetStateModel(null);

	public static Metadata.StateModel GetStateModel(Page? entity)
	{
		var result = StateModel.Metadata.Extend(Metadata.Id, Metadata.StateModel);
		if (entity != null)
		{
		}
		return result;
	}

	public bool CheckState(PageState state, bool strict = true, bool throwException = true) =>
		Ragtime.RefObject.Data.CheckState(this, (int)state, strict, throwException);

	public void ExecuteActivateTransition() =>
			ExecuteTransition("Activate");

	public void ExecuteBackToDraftTransition() =>
			ExecuteTransition("BackToDraft");

	public void ExecuteArchiveTransition() =>
			ExecuteTransition("Archive");

	public void ExecuteBackToActiveTransition() =>
			ExecuteTransition("BackToActive");

	[Runtime.Init]
	public static void ΞStateModelInitΞ()
	{
		Array<PageState>.Initialize();
		LinqToDB.Linq.Expressions.MapMember<Page>(_ => _.State(), (System.Linq.Expressions.Expression<Func<Page, int>>)(r => ((int)r._State & 0xFF)));
		BeforeKill += e =>
		{
			ApplicationError.ThrowIf(!Metadata.StateModel.GetState((int)e._State).Draft, "Пометку на удаление можно поставить только в состоянии \u0027Черновик\u0027");
		};
		BeforeRevive += e =>
		{
			e._State = PageState.Draft;
		};
		OnMakeNew += (e, sourceRef) =>
		{
			e._State = PageState.Draft;
		};
		Ragtime.Presentation.Service.RegisterProvider(Guid.Parse("21e5db13-07d1-6262-c13d-68c71ce4bd19"), Ragtime.Enum.Presentation.Provider);
		Ragtime.Presentation.Service.RegisterProvider(Guid.Parse("6be42aa4-89c7-67ac-b70f-0911140305e4"), Ragtime.Enum.Presentation.Provider);
	}

	[Runtime.InitContent]
	public static void ΞStateModelInitContentΞ()
	{
		using (Database.Use("Main"))
		{
			var stateModel = GetStateModel();
			Ragtime.Enum.Record.Update(stateModel.StateEnum);
			Ragtime.Enum.Record.Update(stateModel.TransitionEnum);
		}
	}
	#endregion
}
