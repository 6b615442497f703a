/*
 * Answers parent, child and ancestor queries over a flat map from Guid to TreeItem, where each
 * item only knows its ParentRef. Parent and ancestor lookups read the map on every call. Child
 * lookups use a reverse index that Analyze builds on first use by climbing from each start ref
 * upward, and that index is not rebuilt afterwards. _RootRef marks whose children GetRoot()
 * returns and where IsSubtreePart stops climbing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ragtime.Data.Hierarchy
{
	public class Tree
	{
		IReadOnlyDictionary<Guid, TreeItem> _Hierarchy;
		Guid _RootRef;
		/// <summary>
		/// Start points for building the child index; null means every key of the map.
		/// </summary>
		Guid[] _ChildRefs;
		Dictionary<Guid, HashSet<Guid>> _Children;
		bool _Analyzed = false;

		internal Tree(IReadOnlyDictionary<Guid, TreeItem> hierarchy, Guid rootRef, Guid[] childRefs)
		{
			_Hierarchy = hierarchy;
			_RootRef = rootRef;
			_ChildRefs = childRefs;
		}

		public Guid[] GetRoot()
		{
			Analyze();
			if(!_Children.TryGetValue(_RootRef, out var children))
				return Array.Empty<Guid>();
			return children.ToArray();
		}

		/// <summary>
		/// Climbs until a ref has no known parent and returns that topmost ref, which may itself be
		/// absent from the map; for A under B under Guid.Empty, GetRoot(A) returns B.
		/// </summary>
		public Guid GetRoot(Guid @ref)
		{
			while(true)
			{
				var parent = GetParent(@ref);
				if(parent==Guid.Empty)
					return @ref;
				@ref = parent;
			}
		}

		public Guid[] GetChildren(Guid @ref)
		{
			Analyze();
			if(!_Children.TryGetValue(@ref, out var children))
				return Array.Empty<Guid>();
			return children.ToArray();
		}

		public bool HasChildren(Guid @ref)
		{
			Analyze();
			return _Children.ContainsKey(@ref);
		}

		public bool IsSubtreePart(Guid @ref, Guid parentRef)
		{
			if(@ref==parentRef)
				return true;

			while(true)
			{
				if(!_Hierarchy.TryGetValue(@ref, out var item))
					return false;
				if(item.ParentRef==parentRef)
					return true;
				if(item.ParentRef==_RootRef)
					return false;
				@ref = item.ParentRef;
			}
		}

		public bool IsFolder(Guid @ref)
		{
			if(!_Hierarchy.TryGetValue(@ref, out var item ))
				return false;
			return item.IsFolder;
		}

		public bool CanHaveChildren(Guid @ref)
		{
			if(!_Hierarchy.TryGetValue(@ref, out var item ))
				return false;
			return item.IsFolder || item.CanHaveChildren;
		}

		public bool HasChildFolders(Guid @ref)
		{
			Analyze();
			if(!_Children.TryGetValue(@ref, out var items ))
				return false;
			return items.Any(a => IsFolder(a));
		}

		public Guid GetParent(Guid @ref)
		{
			if(_Hierarchy.TryGetValue(@ref, out var item))
				return item.ParentRef;
			return Guid.Empty;
		}

		/// <summary>
		/// Ancestors are gathered nearest first and then reversed, so for A under B under C the
		/// result is [C, B], without A.
		/// </summary>
		public Guid[] GetParents(Guid @ref)
		{
			var parents = new List<Guid>();
			while(true)
			{
				if(!_Hierarchy.TryGetValue(@ref, out var item))
					break;

				if(item.ParentRef==Guid.Empty)
					break;

				parents.Add(item.ParentRef);
				@ref = item.ParentRef;
			}

			parents.Reverse();
			return parents.ToArray();
		}

		private void Analyze()
		{
			if(_Analyzed)
				return;

			lock(this)
			{
				// Checked again under the lock so threads that passed the first check together
				// build the index only once.
				if(_Analyzed)
					return;

				_Children = new Dictionary<Guid, HashSet<Guid>>();
				if(_ChildRefs==null)
					_ChildRefs = _Hierarchy.Keys.ToArray();

				foreach(var startRef in _ChildRefs)
				{
					var @ref = startRef;
					// Refs seen on this climb; a repeat ends the walk, so a cycle of ParentRef
					// links cannot loop forever.
					var previous = new HashSet<Guid>();
					while(true)
					{
						if(!_Hierarchy.TryGetValue(@ref, out var item))
							break;

						if(!previous.Add(@ref))
							break;

						// Buckets are keyed by ParentRef even when the parent is not in the map,
						// such as _RootRef, and exist only once a child is added, so HasChildren
						// means at least one recorded child.
						if(!_Children.TryGetValue(item.ParentRef, out var children))
						{
							children = new HashSet<Guid>();
							_Children[item.ParentRef] = children;
						}
						children.Add(@ref);
						@ref = item.ParentRef;
					}
				}

				_Analyzed = true;
			}
		}
	}
}
