using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;

// The rest of the BPMN 2.0 serialization model of which Bpmn.cs (tDefinitions, enumerations) and
// Generics.cs (BPMNShape, tFlowNode, tFlowElement) hold parts: the types those parts name, laid out
// as the OMG schemas define them (BPMN20/Semantic.xsd, BPMNDI.xsd, DI.xsd, DC.xsd), with the
// attributes and child elements the schemas give them. Flow elements inside processes and
// sub-processes are read by their element names (task, sequenceFlow, ...) as the concrete types.
namespace Ragtime.BusinessAnalisys.Bpmn
{
    public static partial class Xml
    {
        public const String Dc = "http://www.omg.org/spec/DD/20100524/DC";

        public const String DdDi = "http://www.omg.org/spec/DD/20100524/DI";
    }

    #region Semantic: base elements

    [XmlInclude(typeof(tAuditing))]
    [XmlInclude(typeof(tMonitoring))]
    [XmlInclude(typeof(tRelationship))]
    [XmlInclude(typeof(tRootElement))]
    [XmlInclude(typeof(tFlowElement))]
    [XmlType(Namespace = Xml.Bpmn)]
    public abstract class tBaseElement
    {
        [XmlElement("documentation")]
        public tDocumentation[] documentation;

        public tExtensionElements extensionElements;

        [XmlAttribute(DataType = "ID")]
        public string id;

        [XmlAnyAttribute]
        public XmlAttribute[] AnyAttr;
    }

    [XmlType(Namespace = Xml.Bpmn)]
    public class tDocumentation
    {
        [XmlText]
        [XmlAnyElement]
        public XmlNode[] Any;

        [XmlAttribute(DataType = "ID")]
        public string id;

        [XmlAttribute]
        [DefaultValue("text/plain")]
        public string textFormat = "text/plain";
    }

    [XmlType(Namespace = Xml.Bpmn)]
    public class tExtensionElements
    {
        [XmlAnyElement]
        public XmlElement[] Any;
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("auditing", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tAuditing : tBaseElement
    {
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("monitoring", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tMonitoring : tBaseElement
    {
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("import", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tImport
    {
        [XmlAttribute(DataType = "anyURI")]
        public string @namespace;

        [XmlAttribute]
        public string location;

        [XmlAttribute(DataType = "anyURI")]
        public string importType;
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("extension", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tExtension
    {
        [XmlElement("documentation")]
        public tDocumentation[] documentation;

        [XmlAttribute]
        public XmlQualifiedName definition;

        [XmlAttribute]
        [DefaultValue(false)]
        public bool mustUnderstand;
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("relationship", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tRelationship : tBaseElement
    {
        [XmlElement("source")]
        public XmlQualifiedName[] source;

        [XmlElement("target")]
        public XmlQualifiedName[] target;

        [XmlAttribute]
        public string type;

        [XmlAttribute]
        [DefaultValue(tRelationshipDirection.None)]
        public tRelationshipDirection direction = tRelationshipDirection.None;
    }

    [XmlInclude(typeof(tProcess))]
    [XmlInclude(typeof(tCollaboration))]
    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("rootElement", Namespace = Xml.Bpmn, IsNullable = false)]
    public abstract class tRootElement : tBaseElement
    {
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("process", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tProcess : tRootElement
    {
        public tAuditing auditing;

        public tMonitoring monitoring;

        [XmlElement("laneSet")]
        public tLaneSet[] laneSet;

        [XmlElement("adHocSubProcess", typeof(tAdHocSubProcess))]
        [XmlElement("boundaryEvent", typeof(tBoundaryEvent))]
        [XmlElement("businessRuleTask", typeof(tBusinessRuleTask))]
        [XmlElement("callActivity", typeof(tCallActivity))]
        [XmlElement("callChoreography", typeof(tCallChoreography))]
        [XmlElement("choreographyTask", typeof(tChoreographyTask))]
        [XmlElement("complexGateway", typeof(tComplexGateway))]
        [XmlElement("dataObject", typeof(tDataObject))]
        [XmlElement("dataObjectReference", typeof(tDataObjectReference))]
        [XmlElement("dataStoreReference", typeof(tDataStoreReference))]
        [XmlElement("endEvent", typeof(tEndEvent))]
        [XmlElement("eventBasedGateway", typeof(tEventBasedGateway))]
        [XmlElement("exclusiveGateway", typeof(tExclusiveGateway))]
        [XmlElement("implicitThrowEvent", typeof(tImplicitThrowEvent))]
        [XmlElement("inclusiveGateway", typeof(tInclusiveGateway))]
        [XmlElement("intermediateCatchEvent", typeof(tIntermediateCatchEvent))]
        [XmlElement("intermediateThrowEvent", typeof(tIntermediateThrowEvent))]
        [XmlElement("manualTask", typeof(tManualTask))]
        [XmlElement("parallelGateway", typeof(tParallelGateway))]
        [XmlElement("receiveTask", typeof(tReceiveTask))]
        [XmlElement("scriptTask", typeof(tScriptTask))]
        [XmlElement("sendTask", typeof(tSendTask))]
        [XmlElement("sequenceFlow", typeof(tSequenceFlow))]
        [XmlElement("serviceTask", typeof(tServiceTask))]
        [XmlElement("startEvent", typeof(tStartEvent))]
        [XmlElement("subChoreography", typeof(tSubChoreography))]
        [XmlElement("subProcess", typeof(tSubProcess))]
        [XmlElement("task", typeof(tTask))]
        [XmlElement("transaction", typeof(tTransaction))]
        [XmlElement("userTask", typeof(tUserTask))]
        public tFlowElement[] flowElement;

        [XmlAttribute]
        public string name;

        [XmlAttribute]
        [DefaultValue(tProcessType.None)]
        public tProcessType processType = tProcessType.None;

        [XmlAttribute]
        [DefaultValue(false)]
        public bool isClosed;

        [XmlAttribute]
        public bool isExecutable;

        [XmlIgnore]
        public bool isExecutableSpecified;

        [XmlAttribute]
        public XmlQualifiedName definitionalCollaborationRef;
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("collaboration", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tCollaboration : tRootElement
    {
        [XmlElement("participant")]
        public tParticipant[] participant;

        [XmlElement("messageFlow")]
        public tMessageFlow[] messageFlow;

        [XmlAttribute]
        public string name;

        [XmlAttribute]
        [DefaultValue(false)]
        public bool isClosed;
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("participant", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tParticipant : tBaseElement
    {
        [XmlAttribute]
        public string name;

        [XmlAttribute]
        public XmlQualifiedName processRef;
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("messageFlow", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tMessageFlow : tBaseElement
    {
        [XmlAttribute]
        public string name;

        [XmlAttribute]
        public XmlQualifiedName sourceRef;

        [XmlAttribute]
        public XmlQualifiedName targetRef;

        [XmlAttribute]
        public XmlQualifiedName messageRef;
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("laneSet", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tLaneSet : tBaseElement
    {
        [XmlElement("lane")]
        public tLane[] lane;

        [XmlAttribute]
        public string name;
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("lane", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tLane : tBaseElement
    {
        [XmlElement("flowNodeRef", DataType = "IDREF")]
        public string[] flowNodeRef;

        public tLaneSet childLaneSet;

        [XmlAttribute]
        public string name;

        [XmlAttribute]
        public XmlQualifiedName partitionElementRef;
    }

    #endregion

    #region Semantic: flow elements

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("sequenceFlow", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tSequenceFlow : tFlowElement
    {
        public tExpression conditionExpression;

        [XmlAttribute(DataType = "IDREF")]
        public string sourceRef;

        [XmlAttribute(DataType = "IDREF")]
        public string targetRef;

        [XmlAttribute]
        public bool isImmediate;

        [XmlIgnore]
        public bool isImmediateSpecified;
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("expression", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tExpression : tBaseElement
    {
        [XmlText]
        [XmlAnyElement]
        public XmlNode[] Any;
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("dataObject", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tDataObject : tFlowElement
    {
        [XmlAttribute]
        public XmlQualifiedName itemSubjectRef;

        [XmlAttribute]
        [DefaultValue(false)]
        public bool isCollection;
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("dataObjectReference", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tDataObjectReference : tFlowElement
    {
        [XmlAttribute]
        public XmlQualifiedName itemSubjectRef;

        [XmlAttribute(DataType = "IDREF")]
        public string dataObjectRef;
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("dataStoreReference", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tDataStoreReference : tFlowElement
    {
        [XmlAttribute]
        public XmlQualifiedName itemSubjectRef;

        [XmlAttribute]
        public XmlQualifiedName dataStoreRef;
    }

    [XmlInclude(typeof(tTask))]
    [XmlInclude(typeof(tSubProcess))]
    [XmlInclude(typeof(tCallActivity))]
    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("activity", Namespace = Xml.Bpmn, IsNullable = false)]
    public abstract class tActivity : tFlowNode
    {
        [XmlAttribute]
        [DefaultValue(false)]
        public bool isForCompensation;

        [XmlAttribute(DataType = "integer")]
        [DefaultValue("1")]
        public string startQuantity = "1";

        [XmlAttribute(DataType = "integer")]
        [DefaultValue("1")]
        public string completionQuantity = "1";

        [XmlAttribute(DataType = "IDREF")]
        public string @default;
    }

    [XmlInclude(typeof(tUserTask))]
    [XmlInclude(typeof(tServiceTask))]
    [XmlInclude(typeof(tSendTask))]
    [XmlInclude(typeof(tReceiveTask))]
    [XmlInclude(typeof(tScriptTask))]
    [XmlInclude(typeof(tManualTask))]
    [XmlInclude(typeof(tBusinessRuleTask))]
    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("task", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tTask : tActivity
    {
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("userTask", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tUserTask : tTask
    {
        [XmlAttribute]
        [DefaultValue("##unspecified")]
        public string implementation = "##unspecified";
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("serviceTask", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tServiceTask : tTask
    {
        [XmlAttribute]
        [DefaultValue("##WebService")]
        public string implementation = "##WebService";

        [XmlAttribute]
        public XmlQualifiedName operationRef;
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("sendTask", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tSendTask : tTask
    {
        [XmlAttribute]
        [DefaultValue("##WebService")]
        public string implementation = "##WebService";

        [XmlAttribute]
        public XmlQualifiedName messageRef;

        [XmlAttribute]
        public XmlQualifiedName operationRef;
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("receiveTask", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tReceiveTask : tTask
    {
        [XmlAttribute]
        [DefaultValue("##WebService")]
        public string implementation = "##WebService";

        [XmlAttribute]
        [DefaultValue(false)]
        public bool instantiate;

        [XmlAttribute]
        public XmlQualifiedName messageRef;

        [XmlAttribute]
        public XmlQualifiedName operationRef;
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("scriptTask", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tScriptTask : tTask
    {
        public tScript script;

        [XmlAttribute(DataType = "anyURI")]
        public string scriptFormat;
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("script", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tScript
    {
        [XmlText]
        [XmlAnyElement]
        public XmlNode[] Any;
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("manualTask", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tManualTask : tTask
    {
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("businessRuleTask", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tBusinessRuleTask : tTask
    {
        [XmlAttribute]
        [DefaultValue("##unspecified")]
        public string implementation = "##unspecified";
    }

    [XmlInclude(typeof(tAdHocSubProcess))]
    [XmlInclude(typeof(tTransaction))]
    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("subProcess", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tSubProcess : tActivity
    {
        [XmlElement("laneSet")]
        public tLaneSet[] laneSet;

        [XmlElement("adHocSubProcess", typeof(tAdHocSubProcess))]
        [XmlElement("boundaryEvent", typeof(tBoundaryEvent))]
        [XmlElement("businessRuleTask", typeof(tBusinessRuleTask))]
        [XmlElement("callActivity", typeof(tCallActivity))]
        [XmlElement("callChoreography", typeof(tCallChoreography))]
        [XmlElement("choreographyTask", typeof(tChoreographyTask))]
        [XmlElement("complexGateway", typeof(tComplexGateway))]
        [XmlElement("dataObject", typeof(tDataObject))]
        [XmlElement("dataObjectReference", typeof(tDataObjectReference))]
        [XmlElement("dataStoreReference", typeof(tDataStoreReference))]
        [XmlElement("endEvent", typeof(tEndEvent))]
        [XmlElement("eventBasedGateway", typeof(tEventBasedGateway))]
        [XmlElement("exclusiveGateway", typeof(tExclusiveGateway))]
        [XmlElement("implicitThrowEvent", typeof(tImplicitThrowEvent))]
        [XmlElement("inclusiveGateway", typeof(tInclusiveGateway))]
        [XmlElement("intermediateCatchEvent", typeof(tIntermediateCatchEvent))]
        [XmlElement("intermediateThrowEvent", typeof(tIntermediateThrowEvent))]
        [XmlElement("manualTask", typeof(tManualTask))]
        [XmlElement("parallelGateway", typeof(tParallelGateway))]
        [XmlElement("receiveTask", typeof(tReceiveTask))]
        [XmlElement("scriptTask", typeof(tScriptTask))]
        [XmlElement("sendTask", typeof(tSendTask))]
        [XmlElement("sequenceFlow", typeof(tSequenceFlow))]
        [XmlElement("serviceTask", typeof(tServiceTask))]
        [XmlElement("startEvent", typeof(tStartEvent))]
        [XmlElement("subChoreography", typeof(tSubChoreography))]
        [XmlElement("subProcess", typeof(tSubProcess))]
        [XmlElement("task", typeof(tTask))]
        [XmlElement("transaction", typeof(tTransaction))]
        [XmlElement("userTask", typeof(tUserTask))]
        public tFlowElement[] flowElement;

        [XmlAttribute]
        [DefaultValue(false)]
        public bool triggeredByEvent;
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("adHocSubProcess", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tAdHocSubProcess : tSubProcess
    {
        public tExpression completionCondition;

        [XmlAttribute]
        [DefaultValue(true)]
        public bool cancelRemainingInstances = true;

        [XmlAttribute]
        public tAdHocOrdering ordering;

        [XmlIgnore]
        public bool orderingSpecified;
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("transaction", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tTransaction : tSubProcess
    {
        [XmlAttribute]
        [DefaultValue("##Compensate")]
        public string method = "##Compensate";
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("callActivity", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tCallActivity : tActivity
    {
        [XmlAttribute]
        public XmlQualifiedName calledElement;
    }

    [XmlInclude(typeof(tChoreographyTask))]
    [XmlInclude(typeof(tCallChoreography))]
    [XmlInclude(typeof(tSubChoreography))]
    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("choreographyActivity", Namespace = Xml.Bpmn, IsNullable = false)]
    public abstract class tChoreographyActivity : tFlowNode
    {
        [XmlElement("participantRef")]
        public XmlQualifiedName[] participantRef;

        [XmlAttribute]
        public XmlQualifiedName initiatingParticipantRef;

        [XmlAttribute]
        [DefaultValue(tChoreographyLoopType.None)]
        public tChoreographyLoopType loopType = tChoreographyLoopType.None;
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("choreographyTask", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tChoreographyTask : tChoreographyActivity
    {
        [XmlElement("messageFlowRef")]
        public XmlQualifiedName[] messageFlowRef;
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("callChoreography", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tCallChoreography : tChoreographyActivity
    {
        [XmlAttribute]
        public XmlQualifiedName calledChoreographyRef;
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("subChoreography", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tSubChoreography : tChoreographyActivity
    {
        [XmlElement("adHocSubProcess", typeof(tAdHocSubProcess))]
        [XmlElement("boundaryEvent", typeof(tBoundaryEvent))]
        [XmlElement("businessRuleTask", typeof(tBusinessRuleTask))]
        [XmlElement("callActivity", typeof(tCallActivity))]
        [XmlElement("callChoreography", typeof(tCallChoreography))]
        [XmlElement("choreographyTask", typeof(tChoreographyTask))]
        [XmlElement("complexGateway", typeof(tComplexGateway))]
        [XmlElement("dataObject", typeof(tDataObject))]
        [XmlElement("dataObjectReference", typeof(tDataObjectReference))]
        [XmlElement("dataStoreReference", typeof(tDataStoreReference))]
        [XmlElement("endEvent", typeof(tEndEvent))]
        [XmlElement("eventBasedGateway", typeof(tEventBasedGateway))]
        [XmlElement("exclusiveGateway", typeof(tExclusiveGateway))]
        [XmlElement("implicitThrowEvent", typeof(tImplicitThrowEvent))]
        [XmlElement("inclusiveGateway", typeof(tInclusiveGateway))]
        [XmlElement("intermediateCatchEvent", typeof(tIntermediateCatchEvent))]
        [XmlElement("intermediateThrowEvent", typeof(tIntermediateThrowEvent))]
        [XmlElement("manualTask", typeof(tManualTask))]
        [XmlElement("parallelGateway", typeof(tParallelGateway))]
        [XmlElement("receiveTask", typeof(tReceiveTask))]
        [XmlElement("scriptTask", typeof(tScriptTask))]
        [XmlElement("sendTask", typeof(tSendTask))]
        [XmlElement("sequenceFlow", typeof(tSequenceFlow))]
        [XmlElement("serviceTask", typeof(tServiceTask))]
        [XmlElement("startEvent", typeof(tStartEvent))]
        [XmlElement("subChoreography", typeof(tSubChoreography))]
        [XmlElement("subProcess", typeof(tSubProcess))]
        [XmlElement("task", typeof(tTask))]
        [XmlElement("transaction", typeof(tTransaction))]
        [XmlElement("userTask", typeof(tUserTask))]
        public tFlowElement[] flowElement;
    }

    [XmlInclude(typeof(tCatchEvent))]
    [XmlInclude(typeof(tThrowEvent))]
    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("event", Namespace = Xml.Bpmn, IsNullable = false)]
    public abstract class tEvent : tFlowNode
    {
    }

    [XmlInclude(typeof(tStartEvent))]
    [XmlInclude(typeof(tIntermediateCatchEvent))]
    [XmlInclude(typeof(tBoundaryEvent))]
    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("catchEvent", Namespace = Xml.Bpmn, IsNullable = false)]
    public abstract class tCatchEvent : tEvent
    {
        [XmlElement("eventDefinitionRef")]
        public XmlQualifiedName[] eventDefinitionRef;

        [XmlAttribute]
        [DefaultValue(false)]
        public bool parallelMultiple;
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("startEvent", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tStartEvent : tCatchEvent
    {
        [XmlAttribute]
        [DefaultValue(true)]
        public bool isInterrupting = true;
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("intermediateCatchEvent", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tIntermediateCatchEvent : tCatchEvent
    {
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("boundaryEvent", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tBoundaryEvent : tCatchEvent
    {
        [XmlAttribute]
        [DefaultValue(true)]
        public bool cancelActivity = true;

        [XmlAttribute]
        public XmlQualifiedName attachedToRef;
    }

    [XmlInclude(typeof(tEndEvent))]
    [XmlInclude(typeof(tIntermediateThrowEvent))]
    [XmlInclude(typeof(tImplicitThrowEvent))]
    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("throwEvent", Namespace = Xml.Bpmn, IsNullable = false)]
    public abstract class tThrowEvent : tEvent
    {
        [XmlElement("eventDefinitionRef")]
        public XmlQualifiedName[] eventDefinitionRef;
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("endEvent", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tEndEvent : tThrowEvent
    {
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("intermediateThrowEvent", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tIntermediateThrowEvent : tThrowEvent
    {
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("implicitThrowEvent", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tImplicitThrowEvent : tThrowEvent
    {
    }

    [XmlInclude(typeof(tExclusiveGateway))]
    [XmlInclude(typeof(tInclusiveGateway))]
    [XmlInclude(typeof(tParallelGateway))]
    [XmlInclude(typeof(tComplexGateway))]
    [XmlInclude(typeof(tEventBasedGateway))]
    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("gateway", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tGateway : tFlowNode
    {
        [XmlAttribute]
        [DefaultValue(tGatewayDirection.Unspecified)]
        public tGatewayDirection gatewayDirection = tGatewayDirection.Unspecified;
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("exclusiveGateway", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tExclusiveGateway : tGateway
    {
        [XmlAttribute(DataType = "IDREF")]
        public string @default;
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("inclusiveGateway", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tInclusiveGateway : tGateway
    {
        [XmlAttribute(DataType = "IDREF")]
        public string @default;
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("parallelGateway", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tParallelGateway : tGateway
    {
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("complexGateway", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tComplexGateway : tGateway
    {
        public tExpression activationCondition;

        [XmlAttribute(DataType = "IDREF")]
        public string @default;
    }

    [XmlType(Namespace = Xml.Bpmn)]
    [XmlRoot("eventBasedGateway", Namespace = Xml.Bpmn, IsNullable = false)]
    public class tEventBasedGateway : tGateway
    {
        [XmlAttribute]
        [DefaultValue(false)]
        public bool instantiate;

        [XmlAttribute]
        [DefaultValue(tEventBasedGatewayType.Exclusive)]
        public tEventBasedGatewayType eventGatewayType = tEventBasedGatewayType.Exclusive;
    }

    #endregion

    #region Diagram interchange

    [XmlInclude(typeof(Node))]
    [XmlInclude(typeof(Edge))]
    [XmlType(Namespace = Xml.DdDi)]
    public abstract class DiagramElement
    {
        [XmlAnyElement]
        public XmlElement[] extension;

        [XmlAttribute(DataType = "ID")]
        public string id;

        [XmlAnyAttribute]
        public XmlAttribute[] AnyAttr;
    }

    [XmlInclude(typeof(Shape))]
    [XmlInclude(typeof(Label))]
    [XmlInclude(typeof(Plane))]
    [XmlType(Namespace = Xml.DdDi)]
    public abstract class Node : DiagramElement
    {
    }

    [XmlInclude(typeof(LabeledShape))]
    [XmlType(Namespace = Xml.DdDi)]
    public abstract class Shape : Node
    {
        [XmlElement(Namespace = Xml.Dc)]
        public Bounds Bounds;
    }

    [XmlInclude(typeof(BPMNShape))]
    [XmlType(Namespace = Xml.DdDi)]
    public abstract class LabeledShape : Shape
    {
    }

    [XmlInclude(typeof(BPMNLabel))]
    [XmlType(Namespace = Xml.DdDi)]
    public abstract class Label : Node
    {
        [XmlElement(Namespace = Xml.Dc)]
        public Bounds Bounds;
    }

    [XmlType(Namespace = Xml.Di)]
    [XmlRoot("BPMNLabel", Namespace = Xml.Di, IsNullable = false)]
    public class BPMNLabel : Label
    {
        [XmlAttribute]
        public XmlQualifiedName labelStyle;
    }

    [XmlInclude(typeof(BPMNPlane))]
    [XmlType(Namespace = Xml.DdDi)]
    public abstract class Plane : Node
    {
        [XmlElement("BPMNShape", typeof(BPMNShape), Namespace = Xml.Di)]
        [XmlElement("BPMNEdge", typeof(BPMNEdge), Namespace = Xml.Di)]
        public DiagramElement[] DiagramElement;
    }

    [XmlType(Namespace = Xml.Di)]
    [XmlRoot("BPMNPlane", Namespace = Xml.Di, IsNullable = false)]
    public class BPMNPlane : Plane
    {
        [XmlAttribute]
        public XmlQualifiedName bpmnElement;
    }

    [XmlInclude(typeof(LabeledEdge))]
    [XmlType(Namespace = Xml.DdDi)]
    public abstract class Edge : DiagramElement
    {
        [XmlElement("waypoint")]
        public Point[] waypoint;
    }

    [XmlInclude(typeof(BPMNEdge))]
    [XmlType(Namespace = Xml.DdDi)]
    public abstract class LabeledEdge : Edge
    {
    }

    [XmlType(Namespace = Xml.Di)]
    [XmlRoot("BPMNEdge", Namespace = Xml.Di, IsNullable = false)]
    public class BPMNEdge : LabeledEdge
    {
        public BPMNLabel BPMNLabel;

        [XmlAttribute]
        public XmlQualifiedName bpmnElement;

        [XmlAttribute]
        public XmlQualifiedName sourceElement;

        [XmlAttribute]
        public XmlQualifiedName targetElement;

        [XmlAttribute]
        public MessageVisibleKind messageVisibleKind;

        [XmlIgnore]
        public bool messageVisibleKindSpecified;
    }

    [XmlInclude(typeof(BPMNDiagram))]
    [XmlType(Namespace = Xml.DdDi)]
    public abstract class Diagram
    {
        [XmlAttribute]
        public string name;

        [XmlAttribute]
        public string documentation;

        [XmlAttribute]
        public double resolution;

        [XmlIgnore]
        public bool resolutionSpecified;

        [XmlAttribute(DataType = "ID")]
        public string id;

        [XmlAnyAttribute]
        public XmlAttribute[] AnyAttr;
    }

    [XmlType(Namespace = Xml.Di)]
    [XmlRoot("BPMNDiagram", Namespace = Xml.Di, IsNullable = false)]
    public class BPMNDiagram : Diagram
    {
        public BPMNPlane BPMNPlane;

        [XmlElement("BPMNLabelStyle")]
        public BPMNLabelStyle[] BPMNLabelStyle;
    }

    [XmlInclude(typeof(BPMNLabelStyle))]
    [XmlType(Namespace = Xml.DdDi)]
    public abstract class Style
    {
        [XmlAttribute(DataType = "ID")]
        public string id;

        [XmlAnyAttribute]
        public XmlAttribute[] AnyAttr;
    }

    [XmlType(Namespace = Xml.Di)]
    [XmlRoot("BPMNLabelStyle", Namespace = Xml.Di, IsNullable = false)]
    public class BPMNLabelStyle : Style
    {
        [XmlElement(Namespace = Xml.Dc)]
        public Font Font;
    }

    [XmlType(Namespace = Xml.Dc)]
    [XmlRoot("Bounds", Namespace = Xml.Dc, IsNullable = false)]
    public class Bounds
    {
        [XmlAttribute]
        public double x;

        [XmlAttribute]
        public double y;

        [XmlAttribute]
        public double width;

        [XmlAttribute]
        public double height;
    }

    [XmlType(Namespace = Xml.Dc)]
    [XmlRoot("Point", Namespace = Xml.Dc, IsNullable = false)]
    public class Point
    {
        [XmlAttribute]
        public double x;

        [XmlAttribute]
        public double y;
    }

    [XmlType(Namespace = Xml.Dc)]
    [XmlRoot("Font", Namespace = Xml.Dc, IsNullable = false)]
    public class Font
    {
        [XmlAttribute]
        public string name;

        [XmlAttribute]
        public double size;

        [XmlIgnore]
        public bool sizeSpecified;

        [XmlAttribute]
        public bool isBold;

        [XmlIgnore]
        public bool isBoldSpecified;

        [XmlAttribute]
        public bool isItalic;

        [XmlIgnore]
        public bool isItalicSpecified;

        [XmlAttribute]
        public bool isUnderline;

        [XmlIgnore]
        public bool isUnderlineSpecified;

        [XmlAttribute]
        public bool isStrikeThrough;

        [XmlIgnore]
        public bool isStrikeThroughSpecified;
    }

    #endregion
}
