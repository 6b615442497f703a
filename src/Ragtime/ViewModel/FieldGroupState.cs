using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Ragtime.ViewModel
{
	/// <summary>
	/// State of a group of fields, taken from its fields: the group is hidden, read-only or
	/// disabled when all of its fields are, and required or recommended when any of them is.
	/// Setting a flag sets it on every field of the group.
	/// </summary>
	public class FieldGroupState
	{
		public FieldGroupState(params FieldState[] fields)
		{
			Fields = fields ?? new FieldState[0];
		}

		[JsonIgnore]
		public IReadOnlyList<FieldState> Fields { get; }

		[JsonProperty("readOnly")]
		public bool? ReadOnly
		{
			get => All(a => a.ReadOnly);
			set => Set(a => a.ReadOnly = value);
		}

		[JsonProperty("hidden")]
		public bool? Hidden
		{
			get => All(a => a.Hidden);
			set => Set(a => a.Hidden = value);
		}

		[JsonProperty("required")]
		public bool? Required
		{
			get => Any(a => a.Required);
			set => Set(a => a.Required = value);
		}

		[JsonProperty("recommended")]
		public bool? Recommended
		{
			get => Any(a => a.Recommended);
			set => Set(a => a.Recommended = value);
		}

		[JsonProperty("disabled")]
		public bool? Disabled
		{
			get => All(a => a.Disabled);
			set => Set(a => a.Disabled = value);
		}

		private bool All(Func<FieldState, bool?> flag) => Fields.Count > 0 && Fields.All(a => flag(a) == true);

		private bool Any(Func<FieldState, bool?> flag) => Fields.Any(a => flag(a) == true);

		private void Set(Action<FieldState> action)
		{
			foreach (var field in Fields)
				action(field);
		}
	}
}
