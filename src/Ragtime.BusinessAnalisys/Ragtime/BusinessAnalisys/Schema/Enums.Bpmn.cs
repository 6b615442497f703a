using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.BusinessAnalisys.Schema{

    /// <example>
    ///  <code>NotationMetadata.Get();
    ///  var member = NotationMetadata.GetMember(Notation.Member);
    ///</code></example>
    [GeneratedCode("Ragtime", "0")]
    public static class NotationMetadata{
        
        /// <summary>
        /// Получить описание перечисления Notation
        ///</summary>
        public static Ragtime.Metadata.Enum Get() => Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.Enum>(new System.Guid("3d8a958c-5189-4714-b2a1-fe44ff44a3c7"), true);
        /// <summary>
        /// Получить описание значения перечисления Notation
        ///</summary>
        public static EnumMember GetMember(int value) => Get().Members.Get(value);
        /// <summary>
        /// Получить описание значения перечисления Notation
        ///</summary>
        public static EnumMember GetMember(Notation value) => Get().Members.Get((int)value);
    }

    /// <example>
    ///  <code>ElementTypeMetadata.Get();
    ///  var member = ElementTypeMetadata.GetMember(ElementType.Member);
    ///</code></example>
    [GeneratedCode("Ragtime", "0")]
    public static class ElementTypeMetadata{
    
        /// <summary>
        /// Получить описание перечисления ElementType
        ///</summary>
        public static Ragtime.Metadata.Enum Get() => Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.Enum>(new System.Guid("83b77c48-44cc-4ea5-834b-30639db5bc45"), true);
        /// <summary>
        /// Получить описание значения перечисления ElementType
        ///</summary>
        public static EnumMember GetMember(int value) => Get().Members.Get(value);
        /// <summary>
        /// Получить описание значения перечисления ElementType
        ///</summary>
        public static EnumMember GetMember(ElementType value) => Get().Members.Get((int)value);
    }   
}
