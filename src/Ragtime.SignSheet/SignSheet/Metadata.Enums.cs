using System;
using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.SignSheet
{
    using Enum = Ragtime.Metadata.Enum;
    [GeneratedCode("Ragtime", "0")]
    public static class SignActionMetadata
    {
        public static Enum Get() =>
            Cataloque.GetItem<Enum>(Guid.Parse("53547daa-4c49-456a-af78-505b0a6e3a4a"), true);

        public static EnumMember GetMember(int value) =>
            Get().Members.Get(value);

        public static EnumMember GetMember(SignAction value) =>
            Get().Members.Get((int)value);
    }

    [GeneratedCode("Ragtime", "0")]
    public static class SignStatusMetadata
    {
        public static Enum Get() =>
            Cataloque.GetItem<Enum>(Guid.Parse("431ea4ec-842e-4997-9229-2fd19217d250"), true);

        public static EnumMember GetMember(int value) =>
            Get().Members.Get(value);

        public static EnumMember GetMember(SignStatus value) =>
            Get().Members.Get((int)value);
    }

    [GeneratedCode("Ragtime", "0")]
    public static class SubsetMetadata
    {
        public static Enum Get() =>
            Cataloque.GetItem<Enum>(Guid.Parse("7a83186a-5ad4-4b74-8f1f-e1185c3c2ced"), true);

        public static EnumMember GetMember(int value) =>
            Get().Members.Get(value);

        public static EnumMember GetMember(Subset value) =>
            Get().Members.Get((int)value);
    }
}
