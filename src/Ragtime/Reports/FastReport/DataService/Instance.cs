/*
 * Keeps prepared FastReport reports in a memory cache by Guid, with a 60-minute sliding
 * expiration, and serves HTML pages, clicks, exports and prints for them. Start loads the
 * template, replaces any instance with the same id and runs the report in the background without
 * waiting. Until RunReport finishes, Render returns an empty string, and CheckPrepared makes
 * Export and the print methods throw. Reload hashes the values of the data parameters to choose
 * between running the report again and an interactive refresh. A database scope is opened when the
 * report starts and disposed when it finishes.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Threading.Tasks;
using Ragtime.Data;
using Ragtime.Metadata;
using Newtonsoft.Json;
using FastReport;
using FastReport.Export.Html;
using FastReport.Export.OoXML;
using Microsoft.Extensions.Caching.Memory;


namespace Ragtime.Reports.FastReport.DataService
{
	using System.Drawing;
	using System.IO;
	using System.Linq;
	using System.Text;

	public class Instance
	{
		readonly Guid Id;
		readonly string ScriptId;
		/// <summary>
		/// Image bytes keyed by picture guid. They are cleared at each render and at each HTML
		/// print.
		/// </summary>
		Dictionary<string, byte[]> _Pictures = new Dictionary<string, byte[]>();
		readonly Metadata.Report Metadata;
		public readonly global::FastReport.Report Report;
		/// <summary>
		/// Becomes true only at the end of RunReport.
		/// </summary>
		bool _Prepared;

		Parameter[] _DataParameters;
		/// <summary>
		/// Hash of the data-parameter values from the last run, compared in Reload.
		/// </summary>
		Guid _DataKey;

		/// <summary>
		/// The value has the form "name,page,left,top" with a 1-based page. For example,
		/// "Check1,2,10,20" looks for Check1 at page index 1, hit-testing the point (11, 21). The
		/// method returns null for a malformed value or when nothing is hit.
		/// </summary>
		public ClickResponse Click(bool paged, float zoom, string value)
		{
			var parts = value.Split (',');
			int page = 0;
			float left = 0, top = 0;
			bool ok = parts.Length == 4 &&
				int.TryParse (parts [1], out page) &&
				float.TryParse (parts [2], out left) &&
				float.TryParse (parts [3], out top);
			if (!ok)
				return null;
			
			page--;
			var item = GetReportItem (parts [0], page, left, top);
			if (item == null)
				return null;

			var reportPage = Report.PreparedPages.GetPage (page);
			bool modified = false;
			// A checkbox with no click listeners is toggled directly. A checkbox always counts as
			// modified, while any other object counts as modified only if the report asks for a
			// refresh.
			if (item is CheckBoxObject)
			{
				if (item.HasClickListeners ())
					item.OnClick (null);
				else
					(item as CheckBoxObject).Checked = !(item as CheckBoxObject).Checked;
				modified = true;
			}
			else
			{
				item.OnClick (null);
				modified = Report.NeedRefresh;
			}

			if (modified)
			{
				// A refresh request rebuilds the report. Otherwise the page fetched before the
				// click is stored back so that a toggled checkbox keeps its state.
				if (Report.NeedRefresh)
					Report.InteractiveRefresh ();
				else
					Report.PreparedPages.ModifyPage (page, reportPage);
			}
			var options = new RenderOptions
			{
				Paged = paged,
				Zoom = zoom,
			};
			ClickResponse resp = null;
			// A click handler may supply its own response. If the report was modified and no page
			// data came back, the clicked page is rendered again.
			var handler = Function.GetClickHandler (this, item, options);
			resp = handler?.Invoke ();
			if (resp == null)
				resp = new ClickResponse ();
			if (modified && resp.PageData == null)
			{
				resp.PageData = new GetResponse
				{
					Html = Render (page, options),
					Page = page,
				};
			}

			return resp;
		}

		/// <summary>
		/// Scans prepared pages from pageN onward and returns the first component named objectName
		/// whose bounds contain the point shifted by one unit on each axis. Table cells are matched
		/// by cell name against a rectangle built from their column's left edge and their row's top
		/// edge. Returns null if nothing matches.
		/// </summary>
		ReportComponentBase GetReportItem(string objectName, int pageN, float left, float top)
		{
			if (Report.PreparedPages != null)
			{
				while (pageN < Report.PreparedPages.Count)
				{
					var page = Report.PreparedPages.GetPage (pageN);
					if (page != null)
					{
						var point = new PointF (left + 1, top + 1);
						foreach (Base c in page.AllObjects)
						{
							var item = c as ReportComponentBase;
							if (item != null)
							{
								bool inTable = item is global::FastReport.Table.TableBase;
								if (inTable)
								{
									var tableBase = item as global::FastReport.Table.TableBase;

									for (int row = 0; row < tableBase.RowCount; row++)
									{
										for (int col = 0; col < tableBase.ColumnCount; col++)
										{
											var cell = tableBase [col, row];

											if (cell.Name == objectName)
											{
												var rect = new RectangleF (tableBase.Columns [col].AbsLeft, tableBase.Rows [row].AbsTop, cell.Width, cell.Height);
												if (rect.Contains (point))
													return cell;
											}
										}
									}
								}
								else if (item.Name == objectName)
								{
									if (item.AbsBounds.Contains (point))
										return item;
								}
							}
						}

						page.Dispose ();
					}

					pageN++;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the zero-based index of the first prepared page that holds a component with this
		/// bookmark, or -1 if there is none.
		/// </summary>
		public int GetReportBookmarkPage(string bookmark)
		{
			var page = -1;
			if (Report.PreparedPages != null)
			{
				for (int i = 0; i < Report.PreparedPages.Count; i++)
				{
					var p = Report.PreparedPages.GetPage (i);
					if (p != null)
					{
						var items = p.AllObjects;
						for (int j = 0; j < items.Count; j++)
						{
							var item = items [j] as ReportComponentBase;
							if (item != null && item.Bookmark == bookmark)
							{
								page = i;
								break;
							}
						}

						p.Dispose ();

						if (page != -1)
						{
							break;
						}
					}
				}
			}

			return page;
		}

		public Guid Export(string format)
		{
			CheckPrepared ();

			global::FastReport.Export.ExportBase export;
			var blob = new Blob
			{
				Durable = false,
			};
			var reportTitle = Metadata.Ui.Caption;
			
			// The format is matched case-insensitively. An unknown format throws before anything
			// is written.
			switch (format.ToLower ())
			{
			case "pdf":
				export = new global::FastReport.Export.Pdf.PDFExport ();
				blob.MimeType = "application/pdf";
				blob.FileName = Utils.GetFileName (reportTitle, ".pdf");
				break;
			
			case "xlsx":
				export = new Excel2007Export();
				blob.MimeType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
				blob.FileName = Utils.GetFileName (reportTitle, ".xlsx");
				break;

			case "docx":
				export = new Word2007Export ();
				blob.MimeType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
				blob.FileName = Utils.GetFileName (reportTitle, ".docx");
				break;

			case "mht":
				export = new global::FastReport.Export.Mht.MHTExport ();
				blob.MimeType = "message/rfc822";
				blob.FileName = Utils.GetFileName (reportTitle, ".mht");
				break;
			
			default:
				throw new OperationError ("3AF3B4919542", "Bad format: " + format);
			}

			var fn = blob.GetDataFileName ();
			using (var file = File.OpenWrite (fn))
				export.Export (Report, file);
			blob.Set ();
			return blob.Id;
		}

		/// <summary>
		/// Renders args.Page of the instance cached under args.InstanceId and adds its page count,
		/// report name and hierarchy depth.
		/// </summary>
		public GetResponse Get(GetArgs args)
		{
			var inst = Instance.Get (args.InstanceId);
			var options = new RenderOptions
			{
				Paged = args.Paged,
				Zoom = args.Zoom,
			};
			return new GetResponse
			{
				Html = inst.Render (args.Page, options),
				Page = args.Page,
				PageCount = inst.PageCount,
				Title = inst.Report.ReportInfo.Name,
				HDepth = inst.Hierarchy.Depth,
			};
		}

		internal Hierarchy Hierarchy { get; private set; }

		/// <summary>
		/// Returns null for an unknown id when throwException is false.
		/// </summary>
		public static Instance Get(Guid id, bool throwException = true)
		{
			var inst = MemoryCache.Get<Instance> (id);
			OperationError.ThrowIf (inst == null && throwException, "8861D6549D08", () => $"Report not found: {id}");
			return inst;
		}

		public static void Close(Guid id)
		{
			var instance = Get (id, false);
			instance?.Close ();
		}

		public void Close()
		{
			MemoryCache.Remove (Id);
		}

		public int PageCount => Report.PreparedPages.Count;

		/// <summary>
		/// An empty id is replaced by a new Guid. The scope variable is shared by both handlers, so
		/// each finish disposes the scope opened by the matching start.
		/// </summary>
		Instance(Guid id, Metadata.Report metadata, global::FastReport.Report report)
		{
			{
				if (id == Guid.Empty)
					id = Guid.NewGuid ();

				Id = id;
				Metadata = metadata;
				Report = report;

				Data.UseScope scope = null;
				Report.StartReport += (e, s) => {
					scope = Data.Database.Use (null, false, false);
				};
				report.FinishReport += (e, s) => {
					scope?.Dispose ();
					scope = null;
				};
			}

			// An underscore plus 32 hex digits, used as the CSS style prefix and as the script
			// object name in click markup.
			ScriptId = "_" + Id.ToString ("N");
		}

		public static Guid Start(Guid id, Report report)
		{
			global::FastReport.Report r;
			using (var str = report.GetTemplate ().GetStream (true))
				r = global::FastReport.Report.FromStream (str);
			// Any cached instance with this id is removed before the new one is stored.
			Close (id);
			var instance = new Instance (id, ((IRuntime) report).Metadata, r);
			MemoryCache.Set (instance.Id, e =>
			{
				e.Value = instance;
				e.SlidingExpiration = TimeSpan.FromMinutes (60);
			});
			// RunReport is not awaited, so the id is returned while the report may still be
			// preparing.
			Utils.Forget (instance.RunReport (report));
			return instance.Id;
		}

		void CheckPrepared()
		{
			OperationError.ThrowIf (!_Prepared, "61CB4683D9F2", "!Prepared");
		}

		async Task RunReport(Report report)
		{
			await report.Run (Report, Id.ToString ());
			// The data parameters must be stored before GetDataKey, which reads them.
			_DataParameters = report.DataParameters;
			_DataKey = GetDataKey (report.GetParameters (true));
			_Prepared = true;
			Hierarchy = report.Hierarchy;
		}

		/// <summary>
		/// Builds a name-to-value map of the data parameters, serializes it to JSON, encodes it as
		/// UTF-8 and hashes it into a Guid. For example, A=1 and B="x" serialize to
		/// {"A":1,"B":"x"}. If either input is null, a fresh Guid is returned each time, so Reload
		/// always runs the report again.
		/// </summary>
		Guid GetDataKey(Parameters parameters)
		{
			if (_DataParameters == null || parameters == null)
				return Guid.NewGuid ();

			var dataItems = _DataParameters.ToDictionary (a => a.Name, a => parameters.GetValue (a.Name));
			return Utils.MurmurGuid (Utils.AsUtf8 (JsonConvert.SerializeObject (dataItems)));
		}

		public Guid PrintHtml()
		{
			CheckPrepared ();
			var blob = new Blob
			{
				Durable = false,
				MimeType = "text/html",
				FileName = Utils.GetFileName (Metadata.Ui.Caption, ".html"),
			};
			// Pictures are copied into _Pictures from the export's print page data, and their
			// streams are then disposed.
			_Pictures.Clear ();
			using (var export = new HTMLExport
			{
				OpenAfterExport = false,
				Navigator = false,
				Layers = true,
				SinglePage = true,
				Pictures = true,
				Print = true,
				Preview = true,
				SubFolder = false,
				EmbedPictures = true, 
				WebImagePrefix = "!!NotImplemented",
				ExportMode = HTMLExport.ExportType.WebPrint, 
			})
			{
				var fn = blob.GetDataFileName ();
				using (var file = File.OpenWrite (fn))
					export.Export (Report, file);
				CachePictures (export.PrintPageData, true);
			}
			blob.Set ();
			return blob.Id;
		}

		public Guid PrintPdf()
		{
			CheckPrepared ();
			var blob = new Blob
			{
				Durable = false,
				MimeType = "application/pdf",
				FileName = Utils.GetFileName (Metadata.Ui.Caption, ".pdf"),
			};
			using (var export = new global::FastReport.Export.Pdf.PDFExport
			{
				Title = blob.FileName,
				OpenAfterExport = false,
				ShowPrintDialog = true,
				ExportMode = global::FastReport.Export.Pdf.PDFExport.ExportType.WebPrint,
			})
			{
				var fn = blob.GetDataFileName ();
				using (var file = File.OpenWrite (fn))
					export.Export (Report, file);
			}
			blob.Set ();
			return blob.Id;
		}

		/// <summary>
		/// If the data key differs, the report runs again in the background and the method returns
		/// true. If it is the same, the existing data is refreshed interactively and the method
		/// returns false.
		/// </summary>
		public bool Reload(Report report)
		{
			IRuntime ru = report;
			var parameters = ru.PrepareParameters (Report);
			var key = GetDataKey (parameters);
			bool reloaded = key != _DataKey;
			if (reloaded)
			{
				Utils.Forget (RunReport (report));
				return true;
			}
			else
			{
				Report.InteractiveRefresh ();
				return false;
			}
		}

		/// <summary>
		/// The export writes to no stream, and the HTML is then read from its prepared pages. When
		/// paged, only page pageN+1 is exported (pageN 0 gives "1"), so it is read at index 0. When
		/// not paged, all pages are concatenated.
		/// </summary>
		public string Render(int pageN, RenderOptions options)
		{
			if (!_Prepared)
				return "";

			_Pictures.Clear ();

			using (var export = new HTMLExport ())
			{
				export.ExportMode = HTMLExport.ExportType.WebPreview;
				export.ShowProgress = false;
				export.StylePrefix = ScriptId;
				export.Init_WebMode ();
				export.Pictures = true;
				export.EmbedPictures = true;
				export.WebImagePrefix = "!!NotImplemented";
				// The placeholders are filled in by the export when it writes the click markup for
				// each object.
				export.OnClickTemplate = ScriptId + ".{1}(this, '{2}')";
				export.ReportID = Id.ToString ();
				export.EnableMargins = true;
				export.Zoom = options.Zoom;
				export.Layers = true;
				export.EnableMargins = false;
				if (!options.Paged)
				{
					export.SinglePage = true;
					export.PageNumbers = "";
				}
				else
				{
					export.SinglePage = false;
					export.PageNumbers = (pageN + 1).ToString ();
				}

				var result = new StringBuilder ();
				export.Export (Report, null);
				if (export.Count > 0)
				{
					if (export.SinglePage)
						RenderAllPages (result, export);
					else
						RenderPage (result, export, 0);
				}
				return result.ToString ();
			}
		}

		void RenderAllPages(StringBuilder result, HTMLExport html)
		{
			for (int iPage = 0; iPage < html.PreparedPages.Count; ++iPage)
			{
				// With layers on, the picture data for every page comes from the first prepared
				// page.
				var pd = html.PreparedPages[html.Layers ? 0 : iPage];
				RenderPage (result, html, iPage, pd);
			}
		}

		void RenderPage(StringBuilder result, HTMLExport html, int page, HTMLPageData picturesPageData = null)
		{
			var pageData = html.PreparedPages[page];
			var css = pageData.CSSText;
			var markup = pageData.PageText;
			if (css != null && markup != null)
			{
				result.Append (css);
				result.Append (markup);

				// Render embeds its pictures, so nothing is cached on that path.
				if (!html.EmbedPictures)
					CachePictures (picturesPageData ?? pageData);
			}
		}

		/// <summary>
		/// Copies each picture stream, read from its start, into _Pictures under the matching guid.
		/// A picture that fails is skipped. With thenDispose, the streams are disposed and both
		/// lists are emptied.
		/// </summary>
		void CachePictures(HTMLPageData pageData, bool thenDispose = false)
		{
			if (pageData == null)
				return;
			for (int i = 0; i < pageData.Pictures.Count; i++)
			{
				try
				{
					var src = pageData.Pictures[i];
					var buffer = new byte[src.Length];
					src.Position = 0;
					src.Read (buffer, 0, (int) src.Length);
					_Pictures[pageData.Guids[i]] = buffer;
					if (thenDispose)
					{
						src.Dispose ();
						pageData.Pictures[i] = null;
					}
				}
				catch
				{}
			}
			if (thenDispose)
			{
				pageData.Pictures.Clear ();
				pageData.Guids.Clear ();
			}
		}

		/// <summary>
		/// Sets the hierarchy level, refreshes the report and returns page 0 together with the new
		/// depth.
		/// </summary>
		public GetResponse SetHierarchy(SetHierarchyArgs args)
		{
			Hierarchy.SetLevel (args.Level);
			Report.InteractiveRefresh ();
			
			return new GetResponse
			{
				Html = Render (0, new RenderOptions
				{
					Paged = args.Paged,
					Zoom = args.Zoom,
				}),
				Page = 0,
				PageCount = PageCount,
				Title = Report.ReportInfo.Name,
				HDepth = Hierarchy.Depth,
			};
		}
	}
}
