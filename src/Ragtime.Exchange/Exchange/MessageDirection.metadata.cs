/*
 * Generated helper that loads the catalog metadata for MessageDirection by the Guid also carried
 * in the enum's MetadataItem attribute. It maps either a raw integer or an enum value to its
 * metadata member.
 */
namespace Ragtime.Exchange {
    using System;
    
    
    /// <summary>
    /// Direction
    /// </summary>
    // <metadata>
    // <id>139444c9-7383-4bc9-bf16-f94b1d8dfd84</id>
    // <type>Ragtime.Metadata.Enum, Ragtime.Cataloges</type>
    // <name>MessageDirection</name>
    // <namespace>Ragtime.Exchange</namespace>
    // <title>Direction</title>
    // <hash>H4sIAAAAAAAACnWPz0rDQBDGX2WZexrTLJpAkkKaBnqogn96X9MxXchuSv5Ij3rw4Enw5MV3ELEgFO0r7D5JX8FNRelBL8Pwzfeb+Wa73gSDpSjINVY1L2UITu8ACMqsnHGZh9A2V5YHgygYyVaQ8cwYXJ9SOvStI9dzLRqbLk6dQyv1aewkXpImHgVyzATWC5ZhCKcsb7jA3miZzZnMEch5WRY1NtOfm30gZ9kcBftVHIiCbkU0wbpmOSa8wqwxo8DeycEFJ0O26JQQ1LN6URt9Y+qrWquV+lDvagXE/k49QXGJ1S5RCGMJe+CjvlOf6k0/6HuDGWTKita4nL/hk7bZp5/07T+8ecjwdrcg+gKSt1RcYwEAAA==</hash>
    // </metadata>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Ragtime", "0")]
    public static class MessageDirectionMetadata {
        
        /// <summary>
        /// Зачитывает метаданные перечисления
        /// </summary>
        public static Ragtime.Metadata.Enum Get() {
            // The Guid must stay equal to the one on the enum's MetadataItem attribute, or the
            // lookup reaches a different catalog item. Nothing is cached here, so every call,
            // including each GetMember call, asks the catalog again.
            return Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.Enum>(new System.Guid("139444c9-7383-4bc9-bf16-f94b1d8dfd84"), true);
        }
        
        /// <summary>
        /// Получает перечисление по значению
        /// </summary>
        public static Ragtime.Metadata.EnumMember GetMember(int value) {
            // The integer goes straight to Members.Get, so 1 selects In and 2 selects Out. This
            // method does not check any other number.
            return Get().Members.Get(value);
        }
        
        /// <summary>
        /// Получает перечисление по значению
        /// </summary>
        public static Ragtime.Metadata.EnumMember GetMember(Ragtime.Exchange.MessageDirection value) {
            // Casts the enum to its underlying integer and then does the same lookup as the int
            // overload, so Out becomes 2.
            return Get().Members.Get(((int)(value)));
        }
    }
}
