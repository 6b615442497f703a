/*
 * Compares two records field by field and builds an EntityDiff that records, for each stored
 * field, whether it changed. Validate builds a new Diff each time getDiff is first called and
 * passes it the earlier stored copy and the current record. Log and Slaves are not compared.
 */
using Ragtime;
using Ragtime.Metadata;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RefBooks
{
	public partial class ref_cmn_OKEI
	{
		public class Diff
		{
			/// <summary>
			/// Fills the builder with the results of the comparison and returns the built diff.
			/// </summary>
			public EntityDiff Get(ref_cmn_OKEI a, ref_cmn_OKEI b)
			{
				Compareref_cmn_OKEI(a, b);
				return _Result.Build();
			}

			/// <summary>
			/// Uses |= rather than ||, so every field is recorded even after an earlier one
			/// differs. Strings are compared by value.
			/// </summary>
			private bool Compareref_cmn_OKEI(ref_cmn_OKEI a, ref_cmn_OKEI b)
			{
				bool comparisonResult = false;
				comparisonResult |= _Result.Set(ref_cmn_OKEI.Metadata.Fields.GetGetter("Ref"), a.Ref != b.Ref);
				comparisonResult |= _Result.Set(ref_cmn_OKEI.Metadata.Fields.GetGetter("FamilyRef"), a.FamilyRef != b.FamilyRef);
				comparisonResult |= _Result.Set(ref_cmn_OKEI.Metadata.Fields.GetGetter("Presentation"), a.Presentation != b.Presentation);
				comparisonResult |= _Result.Set(ref_cmn_OKEI.Metadata.Fields.GetGetter("Hidden"), a.Hidden != b.Hidden);
				comparisonResult |= _Result.Set(ref_cmn_OKEI.Metadata.Fields.GetGetter("Ver"), a.Ver != b.Ver);
				comparisonResult |= _Result.Set(ref_cmn_OKEI.Metadata.Fields.GetGetter("Killed"), a.Killed != b.Killed);
				comparisonResult |= _Result.Set(ref_cmn_OKEI.Metadata.Fields.GetGetter("LabelThumbprint"), a.LabelThumbprint != b.LabelThumbprint);
				comparisonResult |= _Result.Set(ref_cmn_OKEI.Metadata.Fields.GetGetter("LookupText"), a.LookupText != b.LookupText);
				comparisonResult |= _Result.Set(ref_cmn_OKEI.Metadata.Fields.GetGetter("Code"), a.Code != b.Code);
				comparisonResult |= _Result.Set(ref_cmn_OKEI.Metadata.Fields.GetGetter("Name"), a.Name != b.Name);
				comparisonResult |= _Result.Set(ref_cmn_OKEI.Metadata.Fields.GetGetter("FullName"), a.FullName != b.FullName);
				comparisonResult |= _Result.Set(ref_cmn_OKEI.Metadata.Fields.GetGetter("NationalSymbol"), a.NationalSymbol != b.NationalSymbol);
				return comparisonResult;
			}
			/// <summary>
			/// The same list reference counts as unchanged, and one null list or a different Count
			/// counts as changed. Otherwise elements are compared in order, and the first
			/// difference stops the loop, as with [x, y] against [x, y'].
			/// </summary>
			private bool Compareref_cmn_OKEI(IReadOnlyList<ref_cmn_OKEI> a, IReadOnlyList<ref_cmn_OKEI> b)
			{
				bool comparisonResult = false;
				if (a == b)
					comparisonResult = false;
				else if (a == null || b == null)
					comparisonResult = true;
				else if (a.Count != b.Count)
					comparisonResult = true;
				else
				{
					for (int i = 0; i < a.Count; i++)
					{
						if (Compareref_cmn_OKEI(a[i], b[i]))
						{
							comparisonResult = true;
							break;
						}
					}
				}
				return _Result.Set(ref_cmn_OKEI.Metadata, comparisonResult);
			}
			/// <summary>
			/// The builder belongs to this Diff instance, so all results from one Get go into the
			/// same builder.
			/// </summary>
			private EntityDiff.Builder _Result = new EntityDiff.Builder();
		}
	}
}
