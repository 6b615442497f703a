using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.BusinessAnalisys
{
    [GeneratedCode("Ragtime", "0")]
    [MetadataAttribute("H4sIAAAAAAAACoXPQUrDQBgF4KsM/z6tadKaQJKSphFcKCLqfkzHMpCZhEwiZid14cJDCO4FkRZqa+0V/pzEKzi2LgoK7t/7eO9zufb6NyIl16xQPJM+mK09IEwm2YjLsQ9VeWU40A+8WFaCHI58cCzH6pqRa0Rd88Cwzdg2Bp24Z4Q9K3T3rY7t2kMgx1QwldOE+XBKxyUXrDWoFJdMqVDSlKtabUM+DLOkEkyWZ3XOIPDOOYloXm7G4BPOcU1wih+4aO7wHWe4aib4AqS9nXTExCUrfqQ4ZUlZZJInsGM841LXFs2kudXMSgMP+PbLBHJB00oj+v5f9knBBS3qXfgRZ5p8xXlz/x9qbtD2txp8ASEPnsh0AQAA", true)]
    [MetadataLocation("Ragtime.BusinessAnalisys", "Ragtime.BusinessAnalisys.DocumentType", "Ragtime.BusinessAnalisys.DocumentType", "C:\\Work\\Ragtime\\Ragtime.PG\\Main\\BusinessAnalisys\\Ragtime.BusinessAnalisys\\Src\\Document\\DocumentType.metadata")]
    [MetadataItem(typeof(DocumentType), "838351c9-c51f-41e4-b2e6-a63a9732494d", "")]
    public enum DocumentType
    {
        Electronic,
        Primary,
    }
}
