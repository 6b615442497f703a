/*
 * Marks whether a queued exchange message is incoming or outgoing, and QueueProcessor handles each
 * direction in its own pass, In before Out. The attributes link the enum to the catalog metadata
 * entry that the companion metadata class loads by the same Guid.
 */
namespace Ragtime.Exchange
{
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Ragtime", "0")]
  [Metadata.MetadataAttribute("H4sIAAAAAAAACnWPz0rDQBDGX2WZexrTLJpAkkKaBnqogn96X9MxXchuSv5Ij3rw4Enw5MV3ELEgFO0r7D5JX8FNRelBL8Pwzfeb+Wa73gSDpSjINVY1L2UITu8ACMqsnHGZh9A2V5YHgygYyVaQ8cwYXJ9SOvStI9dzLRqbLk6dQyv1aewkXpImHgVyzATWC5ZhCKcsb7jA3miZzZnMEch5WRY1NtOfm30gZ9kcBftVHIiCbkU0wbpmOSa8wqwxo8DeycEFJ0O26JQQ1LN6URt9Y+qrWquV+lDvagXE/k49QXGJ1S5RCGMJe+CjvlOf6k0/6HuDGWTKita4nL/hk7bZp5/07T+8ecjwdrcg+gKSt1RcYwEAAA==", true)]
  [Metadata.MetadataLocation(@"Ragtime.Exchange", @"Ragtime.Exchange.MessageDirection", @"Ragtime.Exchange.MessageDirection", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime.Exchange\Src\MessageDirection.metadata")]
  [Metadata.MetadataItem(typeof(MessageDirection),"139444c9-7383-4bc9-bf16-f94b1d8dfd84","")]
  public enum MessageDirection
  {
    /// <summary>
    /// Values start at 1, so the enum's default value of zero matches no member.
    /// </summary>
    In = 1,
    Out = 2
  }
}
