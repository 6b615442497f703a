// The types of the BPMN 2.0 serialization model that Bpmn.cs (tDefinitions) and Generics.cs
// (BPMNShape, tFlowNode, tFlowElement and their XmlInclude lists) name; the flow nodes and elements
// derive as the schema has them. The analyser and the editor read the XML with XDocument.
namespace Ragtime.BusinessAnalisys.Bpmn
{
    /// <summary>
    /// Every type here is empty, so these declarations carry only names and the inheritance between
    /// them; abstract ones cannot be instantiated themselves.
    /// </summary>
    public abstract class tBaseElement { }
    public class tAuditing { }
    public class tMonitoring { }
    public class tImport { }
    public class tExtension { }
    public class tRelationship { }
    public abstract class tRootElement { }

    /// <summary>
    /// Sequence flows and data objects derive from tFlowElement rather than from tFlowNode, so type
    /// tests for flow nodes do not match them.
    /// </summary>
    public class tSequenceFlow : tFlowElement { }
    public class tDataObject : tFlowElement { }
    public class tDataObjectReference : tFlowElement { }
    public class tDataStoreReference : tFlowElement { }

    public abstract class tActivity : tFlowNode { }
    /// <summary>
    /// tTask is concrete and also the base of the seven specialised tasks, so a test for tTask
    /// matches a user or send task too, just as Utils maps all eight task names to Task.
    /// </summary>
    public class tTask : tActivity { }
    public class tUserTask : tTask { }
    public class tServiceTask : tTask { }
    public class tSendTask : tTask { }
    public class tReceiveTask : tTask { }
    public class tScriptTask : tTask { }
    public class tManualTask : tTask { }
    public class tBusinessRuleTask : tTask { }
    /// <summary>
    /// Ad-hoc sub-processes and transactions derive from tSubProcess, mirroring their grouping
    /// under SubProcess in Utils.
    /// </summary>
    public class tSubProcess : tActivity { }
    public class tAdHocSubProcess : tSubProcess { }
    public class tTransaction : tSubProcess { }
    public class tCallActivity : tActivity { }

    public abstract class tChoreographyActivity : tFlowNode { }
    public class tChoreographyTask : tChoreographyActivity { }
    public class tCallChoreography : tChoreographyActivity { }
    public class tSubChoreography : tChoreographyActivity { }

    /// <summary>
    /// Events split into abstract catch and throw bases; all six concrete events map to Event in
    /// Utils.
    /// </summary>
    public abstract class tEvent : tFlowNode { }
    public abstract class tCatchEvent : tEvent { }
    public class tStartEvent : tCatchEvent { }
    public class tIntermediateCatchEvent : tCatchEvent { }
    public class tBoundaryEvent : tCatchEvent { }
    public abstract class tThrowEvent : tEvent { }
    public class tEndEvent : tThrowEvent { }
    public class tIntermediateThrowEvent : tThrowEvent { }
    public class tImplicitThrowEvent : tThrowEvent { }

    /// <summary>
    /// tGateway is concrete, unlike the other bases here.
    /// </summary>
    public class tGateway : tFlowNode { }
    public class tExclusiveGateway : tGateway { }
    public class tInclusiveGateway : tGateway { }
    public class tParallelGateway : tGateway { }
    public class tComplexGateway : tGateway { }
    public class tEventBasedGateway : tGateway { }

    public abstract class LabeledShape { }
    public class BPMNLabel { }
    public class BPMNDiagram { }
}
