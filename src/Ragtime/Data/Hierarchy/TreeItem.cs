/*
 * Value struct holding a node's parent reference and its two hierarchy flags.
 */
using System;
using LinqToDB;
using System.Linq.Expressions;
using Ragtime.Metadata;

namespace Ragtime.Data.Hierarchy
{
	struct TreeItem
	{
		public Guid ParentRef;
		public bool IsFolder;
		public bool CanHaveChildren;
	}
}
