using System;
using System.CodeDom.Compiler;
using Ragtime.ViewModel;
using System.Collections.Generic;
using Ragtime.Metadata;
using Newtonsoft.Json;

namespace Ragtime.Dashboard
{
	partial class Dashboard
	{
		[GeneratedCode("Ragtime", "0")]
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
			public FieldState Name = new FieldState { ReadOnly = false, Hidden = false, Required = true, Recommended = true, Disabled = false };
			public FieldState Data = new FieldState { ReadOnly = false, Hidden = true, Required = false, Recommended = false, Disabled = false };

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
				action(Name);
				action(Data);

				foreach (var trait in Traits.Values)
					trait.ForEach(action);
			}

			public void ReadOnly() => ForEach(a => a.ReadOnly = true);
			public void TurnRecommendedIntoRequired() => ForEach(a => { if (a.Recommended == true) a.Required = true; });
		}
	}
}
