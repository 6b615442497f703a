using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.BusinessAnalisys{
    /// <example>
    ///  <code>FlowTypeMetadata.Get();
    ///  var member = FlowTypeMetadata.GetMember(FlowType.Member);
    ///</code></example>
    [GeneratedCode("Ragtime", "0")]
    public static class FlowTypeMetadata{
    
        /// <summary>
        /// Получить описание перечисления FlowType
        ///</summary>
        public static Ragtime.Metadata.Enum Get() => Cataloque.GetItem<Ragtime.Metadata.Enum>(new System.Guid("0ce78c5d-6573-49f3-b3cf-ab3762357e78"), true);
        /// <summary>
        /// Получить описание значения перечисления FlowType
        ///</summary>
        public static EnumMember GetMember(int value) => Get().Members.Get(value);
        /// <summary>
        /// Получить описание значения перечисления FlowType
        ///</summary>
        public static EnumMember GetMember(FlowType value) => Get().Members.Get((int)value);
    }
    /// <example>
    ///  <code>DocActionTypeMetadata.Get();
    ///  var member = DocActionTypeMetadata.GetMember(DocActionType.Member);
    ///</code></example>
    [GeneratedCode("Ragtime", "0")]
    public static class DocActionTypeMetadata{
    
        /// <summary>
        /// Получить описание перечисления DocActionType
        ///</summary>
        public static Ragtime.Metadata.Enum Get() => Cataloque.GetItem<Ragtime.Metadata.Enum>(new System.Guid("405261d5-7766-4996-b67c-77edd17621dc"), true);
        /// <summary>
        /// Получить описание значения перечисления DocActionType
        ///</summary>
        public static EnumMember GetMember(int value) => Get().Members.Get(value);
        /// <summary>
        /// Получить описание значения перечисления DocActionType
        ///</summary>
        public static EnumMember GetMember(DocActionType value) => Get().Members.Get((int)value);
    }
}
