/*
 * Defines the nested Diff class, which compares two NumeratorData records field by field and
 * builds an EntityDiff from the results. The generated Validate method creates it lazily through
 * new Diff().Get(old, this), where old is the stored record, or null when the record has no Ref or
 * no stored row. Every comparison in one Diff instance writes its per-field and whole-record
 * change flags into the single shared builder. Get then returns the built result.
 */
#pragma warning disable CS0246
#pragma warning disable CS0105
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Linq;
using System.Security.Principal;
using Ragtime.Calculation;
using Ragtime.Data;
using Ragtime.Metadata;
using Ragtime.Security;
using Ragtime.Serialization;
using Ragtime.ViewModel;
using Ragtime.TableViewer;
using Ragtime.ImportExport;
using LinqToDB;
using LinqToDB.Mapping;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Ragtime.RefObject
{
	public partial class NumeratorData
    {
		public class Diff
		{
			/// <summary>
			/// All Set calls made by this instance, from both overloads, go into this one builder,
			/// and Get builds its result from it.
			/// </summary>
			EntityDiff.Builder _Result = new EntityDiff.Builder();
			/// <summary>
			/// A null record (no stored old one) differs as a whole from a non-null one.
			/// </summary>
			public EntityDiff Get(NumeratorData a, NumeratorData b)
			{
				CompareNumeratorData(a, b);
				return _Result.Build();
			}

			#region NumeratorData
			bool CompareNumeratorData(NumeratorData a, NumeratorData b)
			{
				bool changed = false;
				// When both records are null, a != b is false and the record counts as unchanged.
				// When exactly one is null, the fields are not compared and only the whole-record
				// flag is set.
				if (a == null || b == null) return _Result.Set(NumeratorData.Metadata, a != b);
				// The |= operator still evaluates its right side after a change is found, so every
				// listed field gets its own flag. Log and Slaves are not compared.
				changed |= _Result.Set(NumeratorData.Metadata.Fields.GetGetter("Ref"), a.Ref != b.Ref);
				changed |= _Result.Set(NumeratorData.Metadata.Fields.GetGetter("FamilyRef"), a.FamilyRef != b.FamilyRef);
				changed |= _Result.Set(NumeratorData.Metadata.Fields.GetGetter("Presentation"), a.Presentation != b.Presentation);
				changed |= _Result.Set(NumeratorData.Metadata.Fields.GetGetter("Hidden"), a.Hidden != b.Hidden);
				changed |= _Result.Set(NumeratorData.Metadata.Fields.GetGetter("Ver"), a.Ver != b.Ver);
				changed |= _Result.Set(NumeratorData.Metadata.Fields.GetGetter("Killed"), a.Killed != b.Killed);
				changed |= _Result.Set(NumeratorData.Metadata.Fields.GetGetter("LookupText"), a.LookupText != b.LookupText);
				changed |= _Result.Set(NumeratorData.Metadata.Fields.GetGetter("NumeratorId"), a.NumeratorId != b.NumeratorId);
				changed |= _Result.Set(NumeratorData.Metadata.Fields.GetGetter("Number"), a.Number != b.Number);
				changed |= _Result.Set(NumeratorData.Metadata.Fields.GetGetter("FullNumber"), a.FullNumber != b.FullNumber);
				changed |= _Result.Set(NumeratorData.Metadata.Fields.GetGetter("IsFree"), a.IsFree != b.IsFree);
				changed |= _Result.Set(NumeratorData.Metadata.Fields.GetGetter("IsUser"), a.IsUser != b.IsUser);
				changed |= _Result.Set(NumeratorData.Metadata.Fields.GetGetter("ParseFailed"), a.ParseFailed != b.ParseFailed);
				changed |= _Result.Set(NumeratorData.Metadata.Fields.GetGetter("DimensionsHash"), a.DimensionsHash != b.DimensionsHash);
				changed |= _Result.Set(NumeratorData.Metadata.Fields.GetGetter("DimensionsData"), a.DimensionsData != b.DimensionsData);
				return changed;
			}

			/// <summary>
			/// Lists that are the same reference, including two nulls, are unchanged. Lists where
			/// one side is null, or where the counts differ, are changed. Otherwise the elements
			/// are compared in index order, and the loop stops at the first changed pair. For
			/// example, with three elements each and a difference at index 1, the pair at index 2
			/// is never compared, so it records no field flags.
			/// </summary>
			bool CompareNumeratorData(IReadOnlyList<NumeratorData> a, IReadOnlyList<NumeratorData> b)
			{
				bool changed = false;
				if (a == b) changed = false;
				else if (a == null || b == null) changed = true;
				else if (a.Count != b.Count) changed = true;
				else
				{
					for (int i = 0; i < a.Count; i++)
                    {
						if(CompareNumeratorData(a[i], b[i]))
                        {
							changed = true;
							break;
                        }
                    }
				}
				return _Result.Set(NumeratorData.Metadata, changed);
			}
			#endregion
        }
    }
}
