/*
 * Declares the page lifecycle for Page as two enums, each registered in the metadata catalogue
 * under its own item id and tied to the "StateModel" section of Page.metadata. PageState lists the
 * states a page can be in; PageTransition lists the named transitions. The Provider reads
 * PageState to choose what viewers see and how the editor colours tree nodes.
 */
using System.CodeDom.Compiler;
using System.Linq.Expressions;
using System;
using LinqToDB;
using LinqToDB.Data;
using Ragtime;
using Ragtime.Data;
using Ragtime.Metadata;
using Ragtime.Search;
using IndexPage = System.ValueTuple<System.Guid, System.Guid, string, string, string, string, string, System.ValueTuple<bool, bool, System.DateTime, string, string>>;
#pragma warning disable 1591
#pragma warning disable 660
#pragma warning disable 661
// ReSharper disable once CheckNamespace
namespace Ragtime.Doc.Dynamic
{
	/// <summary>
	/// The numeric values are explicit, so they must stay fixed. The Provider treats Draft and
	/// Archive specially (a notice instead of content, and orange or silver in the editor tree);
	/// Active takes the default branch in both switches.
	/// </summary>
	[global::Ragtime.Metadata.MetadataAttribute(typeof(Page), "StateModel.StateEnum", false)]
	[MetadataLocation("Ragtime.Doc.Dynamic", "Ragtime.Doc.Dynamic.Page", "Ragtime.Doc.Dynamic.Page", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\Doc\\Ragtime.Doc.Dynamic\\Src\\Page.metadata")]
	[MetadataItem(typeof(Page), "21e5db13-07d1-6262-c13d-68c71ce4bd19", "StateModel.StateEnum")]
	public enum PageState {
		/// <summary>
		/// Draft
		/// </summary>
		Draft = 0,
		/// <summary>
		/// Active
		/// </summary>
		Active = 1,
		/// <summary>
		/// Archive
		/// </summary>
		Archive = 2,
	}
	
	/// <summary>
	/// Holds only the transition names, numbered 0 to 3. Which states each transition connects is
	/// not expressed in this enum.
	/// </summary>
	[global::Ragtime.Metadata.MetadataAttribute(typeof(Page), "StateModel.TransitionEnum", false)]
	[MetadataLocation("Ragtime.Doc.Dynamic", "Ragtime.Doc.Dynamic.Page", "Ragtime.Doc.Dynamic.Page", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\Doc\\Ragtime.Doc.Dynamic\\Src\\Page.metadata")]
	[MetadataItem(typeof(Page), "6be42aa4-89c7-67ac-b70f-0911140305e4", "StateModel.TransitionEnum")]
	public enum PageTransition {
		/// <summary>
		/// Activate
		/// </summary>
		Activate = 0,
		/// <summary>
		/// BackToDraft
		/// </summary>
		BackToDraft = 1,
		/// <summary>
		/// Archive
		/// </summary>
		Archive = 2,
		/// <summary>
		/// BackToActive
		/// </summary>
		BackToActive = 3,
	}
	
}
