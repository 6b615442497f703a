/*
 * Lifecycle state of a queued exchange message. QueueProcessor picks only Pending messages and
 * marks one Processing while its handler runs. It then leaves the message as Pending again,
 * Processed, or Failed.
 */
namespace Ragtime.Exchange
{
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Ragtime", "0")]
  [Metadata.MetadataAttribute("H4sIAAAAAAAACn2Qy0rDUBCGX+Uw+zSmNwwkKZoLuKiI1e6P6ZgGcilNIl1qVoKLvoHgG6RipSjWVzjnSXwFT1IaRIObgRnm/+b/5+v9UxsswoDc4Dzx40gHpXUABCM3nviRp0OWXkuHMDA0O8pCcjLRQXWObKfdNSXFsjpS11FVSTVNW2qbvb7Vs/vHfcUCckpDTGbURR3OqZf6IbbshTulkYdALuI4SDAd72+2gYzcKYa0nihgaCXCGGKSUA9HKU2zRJOrmXbpE5PO0mqTPbEtv+O5qEv2wTZsDUTe2R1ieIXzyooOZxiVieCH8pG9iv0XVrA1zwnbshW/Fc1KoHL2xjZAxjTIhFZ8pBE5j11h7w91jyl4zh/Y844vPC5roPIvECfNvNJWITJua454XBPHoX7wC8LvRdSVSFXU4k4llku18Q3kiiGDCAIAAA==", true)]
  [Metadata.MetadataLocation(@"Ragtime.Exchange", @"Ragtime.Exchange.MessageStatus", @"Ragtime.Exchange.MessageStatus", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime.Exchange\Src\MessageStatus.metadata")]
  [Metadata.MetadataItem(typeof(MessageStatus),"9faef24c-1dd3-4f99-9cce-2c56d5e6b61d","")]
  public enum MessageStatus
  {
    /// <summary>
    /// Zero, so this is also the enum's default value.
    /// </summary>
    Pending = 0,
    Processing = 1,
    Processed = 2,
    /// <summary>
    /// QueueProcessor never selects Processed or Failed messages again, because it queries only
    /// Pending ones.
    /// </summary>
    Failed = 3
  }
}
