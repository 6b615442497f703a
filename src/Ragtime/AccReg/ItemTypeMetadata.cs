using System;
using System.CodeDom.Compiler;
using Ragtime.Metadata;
using ExtendedProperties = System.Collections.Generic.IReadOnlyDictionary<string, object>;
namespace Ragtime.AccReg
{
	[GeneratedCode("Ragtime", "0")]
	public static class ItemTypeMetadata
	{
		public static Metadata.Enum Get() => Cataloque.GetItem<Metadata.Enum>(Guid.Parse("674fb734-f2bd-4a33-a5bb-2d689205ee55"), true);
		public static Metadata.EnumMember GetMember(int value) => Get().Members.Get(value);
		public static Metadata.EnumMember GetMember(ItemType value) => Get().Members.Get((int)value);
	}
}
