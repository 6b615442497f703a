#nullable enable
using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.BusinessAnalisys{
    /// <example>
    ///  <code>DocumentTypeMetadata.Get();
    ///  var member = DocumentTypeMetadata.GetMember(DocumentType.Member);
    ///</code></example>
    [GeneratedCode("Ragtime", "0")]
    public static class DocumentTypeMetadata{
        
        /// <summary>
        /// Получить описание перечисления DocumentType
        ///</summary>
        public static Ragtime.Metadata.Enum Get() => Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.Enum>(new System.Guid("838351c9-c51f-41e4-b2e6-a63a9732494d"), true);
        /// <summary>
        /// Получить описание значения перечисления DocumentType
        ///</summary>
        public static EnumMember GetMember(int value) => Get().Members.Get(value);
        /// <summary>
        /// Получить описание значения перечисления DocumentType
        ///</summary>
        public static EnumMember GetMember(DocumentType value) => Get().Members.Get((int)value);
    }
}
