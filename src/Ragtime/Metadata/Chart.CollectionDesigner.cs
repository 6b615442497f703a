/*
 * Design-time node for a list of charts, showing an optional caption. Its icon is borrowed from a
 * newly made chart designer, so the list and its items share one icon.
 */
using System.Linq.Expressions;
using System.ComponentModel;

#nullable enable
#pragma warning disable 0169,0219,1591

using Microsoft.Language.Xml;

namespace Ragtime.Metadata
{
    public partial class Chart
    {
        public partial class CollectionDesigner : Ragtime.Metadata.Design.CollectionDesignerBase<Chart.Designer>
        {
            /// <summary>
            /// Without a caption argument, the caption is null.
            /// </summary>
            public CollectionDesigner() : this(null)
            {
            }

            public CollectionDesigner(string caption) : base()
            {
                _Caption = caption;
            }

            /// <summary>
            /// A throwaway Designer is created on each call, and its Icon is read through the
            /// IDesignNode interface.
            /// </summary>
            protected override Design.Icon GetIcon() => ((Design.IDesignNode)new Designer()).Icon;
        }
    }
}
#nullable restore
