using Ragtime.BusinessAnalisys.Schema;

namespace Ragtime.BusinessAnalisys.Bpmn
{
    /// <summary>
    /// Maps BPMN 2.0 element names (local names in the model namespace) to element types and back.
    /// </summary>
    internal static class Utils
    {
        /// <summary>
        /// Elements that take no part in the analysis (gateways, definitions, diagram elements,
        /// data associations and the like) give None. Only sequence and message flows are flows:
        /// the analyser refuses any other element typed Flow.
        /// </summary>
        public static ElementType GetElementType(string localName)
        {
            switch (localName)
            {
                case "process":
                    return ElementType.BusinessProcess;
                case "task":
                case "userTask":
                case "sendTask":
                case "receiveTask":
                case "manualTask":
                case "scriptTask":
                case "serviceTask":
                case "businessRuleTask":
                    return ElementType.Task;
                case "subProcess":
                case "adHocSubProcess":
                case "transaction":
                    return ElementType.SubProcess;
                case "callActivity":
                    return ElementType.Call;
                case "dataObjectReference":
                case "dataStoreReference":
                    return ElementType.DataRef;
                case "startEvent":
                case "endEvent":
                case "intermediateCatchEvent":
                case "intermediateThrowEvent":
                case "boundaryEvent":
                case "implicitThrowEvent":
                    return ElementType.Event;
                case "sequenceFlow":
                case "messageFlow":
                    return ElementType.Flow;
                case "participant":
                    return ElementType.Participant;
                case "lane":
                    return ElementType.Lane;
                default:
                    return ElementType.None;
            }
        }

        /// <summary>
        /// The element name an element of the given type is written with. Event has several element
        /// names and None has none: for those null is returned.
        /// </summary>
        public static string GetLocalName(ElementType type)
        {
            switch (type)
            {
                case ElementType.BusinessProcess:
                    return "process";
                case ElementType.Task:
                    return "task";
                case ElementType.SubProcess:
                    return "subProcess";
                case ElementType.Call:
                    return "callActivity";
                case ElementType.DataRef:
                    return "dataObjectReference";
                case ElementType.Flow:
                    return "sequenceFlow";
                case ElementType.Participant:
                    return "participant";
                case ElementType.Lane:
                    return "lane";
                default:
                    return null;
            }
        }
    }
}
