/*
 * Defines DocumentType three times, in the Main_0182_BA, Main_0183_BA and Main_0185_BA namespaces,
 * each with identical members, metadata attributes and metadata item Guid. The copies are separate
 * types, so a value of one converts to another only by an explicit cast through its number. Only
 * the Main_0182_BA copy shares a namespace with Document, whose Type field stores it as an Int16
 * column.
 */
namespace Main_0182_BA.Ragtime.BusinessAnalisys
{
    [global::Ragtime.Metadata.Metadata("H4sIAAAAAAAACoXPQUrDQBgF4KsM/z6tadKaQJKSphFcKCLqfkzHMpCZhEwiZid14cJDCO4FkRZqa+0V/pzEKzi2LgoK7t/7eO9zufb6NyIl16xQPJM+mK09IEwm2YjLsQ9VeWU40A+8WFaCHI58cCzH6pqRa0Rd88Cwzdg2Bp24Z4Q9K3T3rY7t2kMgx1QwldOE+XBKxyUXrDWoFJdMqVDSlKtabUM+DLOkEkyWZ3XOIPDOOYloXm7G4BPOcU1wih+4aO7wHWe4aib4AqS9nXTExCUrfqQ4ZUlZZJInsGM841LXFs2kudXMSgMP+PbLBHJB00oj+v5f9knBBS3qXfgRZ5p8xXlz/x9qbtD2txp8ASEPnsh0AQAA", false)]
    [global::Ragtime.Metadata.MetadataLocation(
        "Ragtime.BusinessAnalisys",
        "Ragtime.BusinessAnalisys.DocumentType",
        "Ragtime.BusinessAnalisys.DocumentType", null
    )]
    [global::Ragtime.Metadata.MetadataItem(typeof(DocumentType), "838351c9-c51f-41e4-b2e6-a63a9732494d", "")]
    public enum DocumentType
    {
        /// <summary>
        /// The numbers are fixed because Document.Type writes them to the database; renumbering a
        /// member would change the meaning of rows already stored.
        /// </summary>
        Electronic = 0,

        Primary = 1,
    }
}

namespace Main_0183_BA.Ragtime.BusinessAnalisys
{
    /// <summary>
    /// Same members and values as the Main_0182_BA copy; keep them identical so that a number casts
    /// to the same name in every namespace.
    /// </summary>
    [global::Ragtime.Metadata.Metadata("H4sIAAAAAAAACoXPQUrDQBgF4KsM/z6tadKaQJKSphFcKCLqfkzHMpCZhEwiZid14cJDCO4FkRZqa+0V/pzEKzi2LgoK7t/7eO9zufb6NyIl16xQPJM+mK09IEwm2YjLsQ9VeWU40A+8WFaCHI58cCzH6pqRa0Rd88Cwzdg2Bp24Z4Q9K3T3rY7t2kMgx1QwldOE+XBKxyUXrDWoFJdMqVDSlKtabUM+DLOkEkyWZ3XOIPDOOYloXm7G4BPOcU1wih+4aO7wHWe4aib4AqS9nXTExCUrfqQ4ZUlZZJInsGM841LXFs2kudXMSgMP+PbLBHJB00oj+v5f9knBBS3qXfgRZ5p8xXlz/x9qbtD2txp8ASEPnsh0AQAA", false)]
    [global::Ragtime.Metadata.MetadataLocation(
        "Ragtime.BusinessAnalisys",
        "Ragtime.BusinessAnalisys.DocumentType",
        "Ragtime.BusinessAnalisys.DocumentType", null
    )]
    [global::Ragtime.Metadata.MetadataItem(typeof(DocumentType), "838351c9-c51f-41e4-b2e6-a63a9732494d", "")]
    public enum DocumentType
    {
        Electronic = 0,

        Primary = 1,
    }
}

namespace Main_0185_BA.Ragtime.BusinessAnalisys
{
    [global::Ragtime.Metadata.Metadata("H4sIAAAAAAAACoXPQUrDQBgF4KsM/z6tadKaQJKSphFcKCLqfkzHMpCZhEwiZid14cJDCO4FkRZqa+0V/pzEKzi2LgoK7t/7eO9zufb6NyIl16xQPJM+mK09IEwm2YjLsQ9VeWU40A+8WFaCHI58cCzH6pqRa0Rd88Cwzdg2Bp24Z4Q9K3T3rY7t2kMgx1QwldOE+XBKxyUXrDWoFJdMqVDSlKtabUM+DLOkEkyWZ3XOIPDOOYloXm7G4BPOcU1wih+4aO7wHWe4aib4AqS9nXTExCUrfqQ4ZUlZZJInsGM841LXFs2kudXMSgMP+PbLBHJB00oj+v5f9knBBS3qXfgRZ5p8xXlz/x9qbtD2txp8ASEPnsh0AQAA", false)]
    [global::Ragtime.Metadata.MetadataLocation(
        "Ragtime.BusinessAnalisys",
        "Ragtime.BusinessAnalisys.DocumentType",
        "Ragtime.BusinessAnalisys.DocumentType", null
    )]
    [global::Ragtime.Metadata.MetadataItem(typeof(DocumentType), "838351c9-c51f-41e4-b2e6-a63a9732494d", "")]
    public enum DocumentType
    {
        Electronic = 0,

        Primary = 1,
    }
}
