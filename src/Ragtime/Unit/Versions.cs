/*
 * Holds data-contract types for JSON: a commit reference and a "what's new" entry. Each type can
 * return a shallow copy of itself through Clone.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using Ragtime.Unit;

namespace Ragtime.Unit
{
	[DataContract]
	public class Commit
	{
		/// <summary>
		/// EmitDefaultValue false leaves null members out of the JSON instead of writing null.
		/// </summary>
		[DataMember(EmitDefaultValue = false, Name = "taskId")]
		public string TaskId;

		[DataMember(EmitDefaultValue = false, Name = "date")]
		public string Date;

		/// <summary>
		/// MemberwiseClone copies the field values; both fields are strings, so the copy is fully
		/// independent.
		/// </summary>
		public Commit Clone()
		{
			return (Commit)this.MemberwiseClone();
		}
	}
	
	[DataContract]
	public class WhatsNewItem
	{
		[DataMember(EmitDefaultValue = false, Name = "id")]
		public string Id;

		/// <summary>
		/// For a DateTime, EmitDefaultValue false omits only DateTime.MinValue.
		/// </summary>
		[DataMember(EmitDefaultValue = false, Name = "date")]
		public DateTime Date;

		[DataMember(EmitDefaultValue = false, Name = "categoty")]
		public string Categoty;
		
		[DataMember(EmitDefaultValue = false, Name = "product")]
		public string Product;

		[DataMember(EmitDefaultValue = false, Name = "title")]
		public string Title;
		
		[DataMember(EmitDefaultValue = false, Name = "text")]
		public string Text;
		
		[DataMember(EmitDefaultValue = false, Name = "tasks")]
		public string[] Tasks;
		
		/// <summary>
		/// The copy shares the Tasks array with the original, so changing an element of one changes
		/// the other.
		/// </summary>
		public WhatsNewItem Clone()
		{
			return (WhatsNewItem)this.MemberwiseClone();
		}
	}
}
