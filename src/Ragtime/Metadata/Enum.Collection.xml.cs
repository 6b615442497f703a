/*
 * Collection of built enums. CopyTo turns each enum back into a builder owned by the target
 * builder's owner and adds it to the target.
 */
using System;
using Ragtime.Metadata;

namespace Ragtime.Metadata
{
	public partial class Enum
	{
		public partial class Collection: Collection<Enum>
		{
			#region Constructor

			private Collection(Item owner, Collection.Builder builder): base(owner, builder)
			{
			}

			#endregion // Constructor

			#region Clone

			public void CopyTo(Collection.Builder value)
			{
				var o = value.GetOwner();
				foreach (var x in this)
					value.Add(x.Clone(o));
			}
			#endregion
		}
	}
}
