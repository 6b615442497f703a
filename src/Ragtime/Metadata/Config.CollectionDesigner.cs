/*
 * Designer node for a list of Config designers, with an optional caption. Its icon is taken from a
 * temporary Config.Designer, so both show the same icon.
 */
using System.ComponentModel;
using Microsoft.Language.Xml;
using Ragtime.Metadata.Design;

namespace Ragtime.Metadata
{
	public partial class Config
	{
		// =========================================================================
		// Config/CollectionDesigner
		// -------------------------------------------------------------------------
		public partial class CollectionDesigner : CollectionDesignerBase<Config.Designer>
		{
			public CollectionDesigner() : this(null)
			{
			}

			public CollectionDesigner(string caption)
			{
				_Caption = caption;
			}

			protected override Icon GetIcon() => (new Config.Designer() as IDesignNode).Icon;
		}
	}
}
