/*
 * Builds an EntityDiff between two dashboard versions by recording, per field, whether the values
 * differ into one shared EntityDiff.Builder, which Get then builds. The single-object comparison
 * checks ten stored fields with != (value equality for Guid, bool and string). The list comparison
 * returns early on identity, null or a count mismatch, then compares pairs by index until the
 * first change. Because the builder is a field, one Diff instance accumulates every comparison
 * made through it, so each diff needs a fresh instance.
 */
using System.Collections.Generic;
using Ragtime.Data;
using Ragtime.Dev;
using Ragtime.Metadata;
using Ragtime.RefObject;

namespace Ragtime.Dashboard
{
	partial class Dashboard
	{
		public class Diff
		{
			private EntityDiff.Builder _Result = new EntityDiff.Builder();

			public EntityDiff Get(Dashboard old, Dashboard current)
			{
				CompareDashboard(old, current);
				return _Result.Build();
			}

			private bool CompareDashboard(Dashboard old, Dashboard current)
			{
				bool changed = false;
				// When either side is null, only a type-level entry is set (false when both are
				// null) and no field is compared.
				if (old == null || current == null) return _Result.Set(Dashboard.Metadata, old != current);
				changed |= _Result.Set(Dashboard.Metadata.Fields.GetGetter("Ref"), old.Ref != current.Ref);
				changed |= _Result.Set(Dashboard.Metadata.Fields.GetGetter("FamilyRef"), old.FamilyRef != current.FamilyRef);
				changed |= _Result.Set(Dashboard.Metadata.Fields.GetGetter("Presentation"), old.Presentation != current.Presentation);
				changed |= _Result.Set(Dashboard.Metadata.Fields.GetGetter("Hidden"), old.Hidden != current.Hidden);
				changed |= _Result.Set(Dashboard.Metadata.Fields.GetGetter("Ver"), old.Ver != current.Ver);
				changed |= _Result.Set(Dashboard.Metadata.Fields.GetGetter("Killed"), old.Killed != current.Killed);
				changed |= _Result.Set(Dashboard.Metadata.Fields.GetGetter("LabelThumbprint"), old.LabelThumbprint != current.LabelThumbprint);
				changed |= _Result.Set(Dashboard.Metadata.Fields.GetGetter("LookupText"), old.LookupText != current.LookupText);
				changed |= _Result.Set(Dashboard.Metadata.Fields.GetGetter("Name"), old.Name != current.Name);
				changed |= _Result.Set(Dashboard.Metadata.Fields.GetGetter("Data"), old.Data != current.Data);
				return changed;
			}

			private bool CompareDashboard(IReadOnlyList<Dashboard> old, IReadOnlyList<Dashboard> current)
			{
				bool changed = false;
				if (ReferenceEquals(old, current))
					changed = false;
				else if (old == null || current == null)
					changed = true;
				else if (old.Count != current.Count)
					changed = true;
				else
				{
					for (int i = 0; i < old.Count; i++)
					{
						if (CompareDashboard(old[i], current[i]))
						{
							changed = true;
							break;
						}
					}
				}
				return _Result.Set(Dashboard.Metadata, changed);
			}
		}
	}
}
