/*
 * An upgrade step, bound by UseAttribute to Ragtime.BusinessAnalisys.Document, whose UpdateSchema
 * adds the IsBack field to the Transition part through its own DbTool instance.
 */
namespace Main_0182_BA
{
	using System;
	using global::Ragtime.Data;
	using global::Ragtime.Metadata;
	using LinqToDB.Mapping;
	using global::Ragtime.Data.DbUpgrade;
	using Ragtime.BusinessAnalisys;
	using Document = Main_0182_BA.Ragtime.BusinessAnalisys.Document;

	// Type: Main_0182_BA.Transition

	[UseAttribute("Ragtime.BusinessAnalisys.Document", null)]
	public class Transition : global::Ragtime.Data.DbUpgrade.Transition
	{
		public override void UpdateSchema()
		{
			Document.Transition.AddField("IsBack");
		}

		private Document.DbTool Document = new Document.DbTool();
	}
}
