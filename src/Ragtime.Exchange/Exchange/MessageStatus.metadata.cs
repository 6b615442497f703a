/*
 * Generated helper that loads the catalog metadata for MessageStatus by the Guid also carried in
 * the enum's MetadataItem attribute. It maps either a raw integer or an enum value to its metadata
 * member.
 */
namespace Ragtime.Exchange {
    using System;
    
    
    /// <summary>
    /// Status
    /// </summary>
    // <metadata>
    // <id>9faef24c-1dd3-4f99-9cce-2c56d5e6b61d</id>
    // <type>Ragtime.Metadata.Enum, Ragtime.Cataloges</type>
    // <name>MessageStatus</name>
    // <namespace>Ragtime.Exchange</namespace>
    // <title>Status</title>
    // <hash>H4sIAAAAAAAACn2Qy0rDUBCGX+Uw+zSmNwwkKZoLuKiI1e6P6ZgGcilNIl1qVoKLvoHgG6RipSjWVzjnSXwFT1IaRIObgRnm/+b/5+v9UxsswoDc4Dzx40gHpXUABCM3nviRp0OWXkuHMDA0O8pCcjLRQXWObKfdNSXFsjpS11FVSTVNW2qbvb7Vs/vHfcUCckpDTGbURR3OqZf6IbbshTulkYdALuI4SDAd72+2gYzcKYa0nihgaCXCGGKSUA9HKU2zRJOrmXbpE5PO0mqTPbEtv+O5qEv2wTZsDUTe2R1ieIXzyooOZxiVieCH8pG9iv0XVrA1zwnbshW/Fc1KoHL2xjZAxjTIhFZ8pBE5j11h7w91jyl4zh/Y844vPC5roPIvECfNvNJWITJua454XBPHoX7wC8LvRdSVSFXU4k4llku18Q3kiiGDCAIAAA==</hash>
    // </metadata>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Ragtime", "0")]
    public static class MessageStatusMetadata {
        
        /// <summary>
        /// Зачитывает метаданные перечисления
        /// </summary>
        public static Ragtime.Metadata.Enum Get() {
            // The Guid must stay equal to the one on the MessageStatus MetadataItem attribute.
            // Each call reaches the catalog again because this class caches nothing.
            return Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.Enum>(new System.Guid("9faef24c-1dd3-4f99-9cce-2c56d5e6b61d"), true);
        }
        
        /// <summary>
        /// Получает перечисление по значению
        /// </summary>
        public static Ragtime.Metadata.EnumMember GetMember(int value) {
            // The raw integer is passed through unchecked, so 0 selects Pending and 3 selects
            // Failed.
            return Get().Members.Get(value);
        }
        
        /// <summary>
        /// Получает перечисление по значению
        /// </summary>
        public static Ragtime.Metadata.EnumMember GetMember(Ragtime.Exchange.MessageStatus value) {
            // Casts the enum to its integer, so Processing becomes 1, and then uses the same
            // member lookup as the int overload.
            return Get().Members.Get(((int)(value)));
        }
    }
}
