using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using LinqToDB;
using LinqToDB.Mapping;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Ragtime;
using Ragtime.Data;
using Ragtime.DataService;
using Ragtime.Metadata;
using Ragtime.Presentation;
using Ragtime.RefObject;
using Ragtime.Security;
using Ragtime.Serialization;
using Ragtime.TableViewer;
using Ragtime.ViewModel;

namespace RefBooks
{
	partial class ref_cmn_OKEI
	{
		[Metadata(typeof(ref_cmn_OKEI), "Parameters", true)]
		public class Parameters : Ragtime.Data.Parameters
		{
			public static Parameter.Collection Metadata { get => ref_cmn_OKEI.Metadata.Parameters; }

			public bool WithKilled { get; set; }
			public static Parameter WithKilledMetadata { get => Metadata.Get("WithKilled"); }

			public override void Complete()
			{
				if (!HasValue("WithKilled")) WithKilled = false;
			}

			public override void Validate()
			{
				ValidateRequired(Metadata);
			}

			public TableFilter GetFilter<T>()
			{
				return GetFilter<T>(Metadata);
			}
		}

		[System.CodeDom.Compiler.GeneratedCode("Ragtime", "0")]
		public class RuleSet : IRuleSet
		{
			public FieldState Ref = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			public FieldState FamilyRef = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			public FieldState Presentation = new FieldState { ReadOnly = true, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState Hidden = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			public FieldState Log = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			[JsonIgnore]
			public FieldState Slaves = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			public FieldState Ver = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			public FieldState Killed = new FieldState { ReadOnly = true, Hidden = true, Required = false, Recommended = false, Disabled = false };
			[JsonIgnore]
			public FieldState LabelThumbprint = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };
			[JsonIgnore]
			public FieldState LookupText = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState Code = new FieldState { ReadOnly = false, Hidden = false, Required = true, Recommended = true, Disabled = false };
			public FieldState Name = new FieldState { ReadOnly = false, Hidden = false, Required = true, Recommended = true, Disabled = false };
			public FieldState FullName = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public FieldState NationalSymbol = new FieldState { ReadOnly = false, Hidden = false, Required = false, Recommended = false, Disabled = false };
			public readonly Dictionary<Guid, IRuleSet> Traits = new Dictionary<Guid, IRuleSet>();

			public void ForEach(Action<FieldState> action)
			{
				if (action == null)
					return;
				action(Ref);
				action(FamilyRef);
				action(Presentation);
				action(Hidden);
				action(Log);
				action(Ver);
				action(Killed);
				action(Code);
				action(Name);
				action(FullName);
				action(NationalSymbol);
				foreach (var v in Traits.Values)
					v.ForEach(action);
			}
			public void ReadOnly() => ForEach(a => a.ReadOnly = true);
			public void TurnRecommendedIntoRequired() => ForEach(a =>
			{
				if (a.Recommended == true)
					a.Required = true;
			});

		}

		[Service(@"RefBooks.ref_cmn_OKEI")]
		internal class ΞDataServiceΞ
		{
			[Method]
			public static void Query3b879463f03c4940a229adfb0dfc3b97(Call call)
			{
				var result = ref_cmn_OKEI.PermittedRecords().Where(call.TryGetParam<DynamicFilter<ref_cmn_OKEI>>(@"filter")).ToArray();
				call.SetResult(result, new SerializerSettings(false, true, default(SerializationDepth), false, false, true, false, TypeNameHandling.None, null, NullValueHandling.Include, null));
			}
		}

	}
}
