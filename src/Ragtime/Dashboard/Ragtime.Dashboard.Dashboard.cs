/*
 * Attaches the catalogue metadata, type id and LinqToDB table mapping to the class, and routes the
 * serializer's post-deserialization callback into the shared static OnDeserialized hook.
 */
using Ragtime.Metadata;
using System.Runtime.Serialization;
namespace Ragtime.Dashboard
{

	[MetadataAttribute("H4sIAAAAAAAACnWRT0/CMBjGv0rT+8YGjD/JNkLYiFzUoJxN2TqY2djSFQOe1IsHTfDo1W9AjEQiIl/h3SfxK1hwCvHPoU3bt8/7/J72fbHSa6MwQGeUJX40MLAqKxjRgRO5/qBn4CH3pAqumXqbegfdU+pw1HINXCzUC/VmuS7l7bwlFctqUapqliqVqlVFsVWlojVKGO2TkCYxcaiB26TH/ZDKFkn63Ygw97Nq4O2BqR/xiJEezSqZ5GRHkjP1jo8aJOYbVriDJUxhAfP0SoxrmKWX8ALTdIJgJQpLmMEivcVfisNgyEjwr24Osx0dzDFqOWsbjyCPSJw4/SiknLINR9OngZuRrmeMjsexWCeciYfDyIocYXQPr+kEoyyYfOSfiyt5TcOoPQxoIrc8O4z52MA2Y9Hvxhbh5O/GD4L5QhBvUsAzvMHjBnyZ3qxTPG03P91DMsKo48t7vutSkY6zoYAXxrnvLzY/ACyuNHIXAgAA", true)]
	[MetadataLocation("Ragtime", "Ragtime.Dashboard.Dashboard", "Ragtime.Dashboard.Dashboard", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\Ragtime\\Src\\Dashboard\\Dashboard.metadata")]
	[Metadata.MetadataItem(typeof(Dashboard), "43a3af7a-2e2d-4714-95d1-69900e1085c6", "")]
	[LinqToDB.Mapping.Table("Ragtime_Dashboard", IsColumnAttributeRequired = true)]
	public partial class Dashboard 
	{
		/// <summary>
		/// The serializer calls this after populating an instance; ΞApiInitΞ adds
		/// LinkTableParts(true) to the hook.
		/// </summary>
		[OnDeserialized()]
		void ΞOnDeserializedΞ(StreamingContext context)
		{
			// With no subscribers the hook is null and nothing runs.
			OnDeserialized?.Invoke(this);
		}
	}

}
