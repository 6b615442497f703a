/*
 * Click actions for report elements: open a report or reference object, go to a bookmark, call a
 * method, or show a menu or message.
 */
using System.CodeDom.Compiler;

namespace Ragtime.Reports.FastReport.DataService
{
	public enum ClickAction
	{
		OpenReport,
		GotoBookmark,
		OpenRefObject,
		CallMethod,
		ShowMenu,
		ShowMessage
	}

}
