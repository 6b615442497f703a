/*
 * Adds three nested helpers to Flow: a query parameter set, a data-service query endpoint and a
 * field-by-field comparer. ApplyParameters calls Parameters.Complete and then Validate before
 * filtering. The data service returns permitted records narrowed by the caller's filter. Validate
 * builds a Diff lazily through getDiff to compare the stored record with the one being written.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using LinqToDB;
using LinqToDB.Data;
using Ragtime;
using Ragtime.Dev;
using Ragtime.Data;
using Newtonsoft.Json;
using LinqToDB.Mapping;
using Ragtime.BusinessAnalisys.Schema;

namespace Ragtime.BusinessAnalisys
{
	partial class Flow
	{
		[global::Ragtime.Metadata.Metadata(typeof(Flow), "Parameters", true)]
		public class Parameters : Data.Parameters
		{
			public static Ragtime.Metadata.Parameter.Collection Metadata 
			{ 
				get { return Flow.Metadata.Parameters; }
			}
			public bool WithKilled { get; set; }
			public static Ragtime.Metadata.Parameter WithKilledMetadata
			{
				get { return Metadata.Get("WithKilled"); }
			}
			/// <summary>
			/// Only fills WithKilled when the caller left it unset, so an explicit true survives
			/// and ApplyParameters then keeps killed rows.
			/// </summary>
			public override void Complete()
			{
				if (!HasValue("WithKilled"))
					WithKilled = false;
			}
			public override void Validate()
			{
				ValidateRequired(Metadata);
			}
			public TableViewer.TableFilter GetFilter<T>()
			{
				return GetFilter<T>(Metadata);
			}
		}

		[DataService.Service("Ragtime.BusinessAnalisys.Flow")]
		internal class ΞDataServiceΞ
		{
			[DataService.Method]
			public static void Query26236846f7384def918243cdc570c53b(DataService.Call call)
			{
				// Starts from PermittedRecords(), which excludes killed and hidden rows before the
				// caller's "filter" parameter is applied.
				var result = Flow.PermittedRecords().Where(call.TryGetParam<Data.DynamicFilter<Flow>>("filter")).ToArray();
				call.SetResult(result, new Serialization.SerializerSettings(false, true, default, false, false, true));
			}
		}

		public class Diff
		{
			/// <summary>
			/// One builder is created per Diff instance and shared by every comparison it runs,
			/// which is why Validate creates a new Diff each time.
			/// </summary>
			private EntityDiff.Builder _Result = new EntityDiff.Builder();
			public EntityDiff Get(Flow a, Flow b)
			{
				CompareFlow(a, b);

				return _Result.Build();
			}

			private bool CompareFlow(Flow a, Flow b)
			{
				bool dif = false;
				// Each Set records a per-field flag and returns it, so dif ends true if any column
				// differs. Route is compared only through its serialized _Route, which
				// DoBeforeStore refreshes; Log and Slaves are not compared.
				dif |= _Result.Set(Flow.Metadata.Fields.GetGetter("Ref"), a.Ref != b.Ref);
				dif |= _Result.Set(Flow.Metadata.Fields.GetGetter("FamilyRef"), a.FamilyRef != b.FamilyRef);
				dif |= _Result.Set(Flow.Metadata.Fields.GetGetter("Presentation"), a.Presentation != b.Presentation);
				dif |= _Result.Set(Flow.Metadata.Fields.GetGetter("Hidden"), a.Hidden != b.Hidden);
				dif |= _Result.Set(Flow.Metadata.Fields.GetGetter("Ver"), a.Ver != b.Ver);
				dif |= _Result.Set(Flow.Metadata.Fields.GetGetter("Killed"), a.Killed != b.Killed);
				dif |= _Result.Set(Flow.Metadata.Fields.GetGetter("LookupText"), a.LookupText != b.LookupText);
				dif |= _Result.Set(Flow.Metadata.Fields.GetGetter("OperationRef"), a.OperationRef != b.OperationRef);
				dif |= _Result.Set(Flow.Metadata.Fields.GetGetter("Id"), a.Id != b.Id);
				dif |= _Result.Set(Flow.Metadata.Fields.GetGetter("Name"), a.Name != b.Name);
				dif |= _Result.Set(Flow.Metadata.Fields.GetGetter("Type"), a.Type != b.Type);
				dif |= _Result.Set(Flow.Metadata.Fields.GetGetter("_Route"), a._Route != b._Route);

				return dif;
			}


			/// <summary>
			/// Compares lists by position: the same reference means no difference, while one null
			/// list or unequal counts means a difference. Otherwise the loop stops at the first
			/// differing pair, for example at i=1 for two 3-item lists whose second items differ.
			/// It then records the result against the entity metadata.
			/// </summary>
			private bool CompareFlow(IReadOnlyList<Flow> a, IReadOnlyList<Flow> b)
			{
				bool dif = false;

				if (ReferenceEquals(a, b))
					dif = false;
				else if (a == null || b == null)
					dif = true;
				else if (a.Count != b.Count)
					dif = true;
				else
				{
					for (int i = 0; i < a.Count; i++)
					{
						if (CompareFlow(a[i], b[i]))
						{
							dif = true;
							break;
						}
					}
				}
				return _Result.Set(Flow.Metadata, dif);
			}
		}
	}
}
