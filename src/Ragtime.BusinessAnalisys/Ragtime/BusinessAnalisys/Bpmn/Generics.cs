using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
namespace Ragtime.BusinessAnalisys.Bpmn
{
    [GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://www.omg.org/spec/BPMN/20100524/DI")]
    [XmlRootAttribute("BPMNShape", Namespace = "http://www.omg.org/spec/BPMN/20100524/DI", IsNullable = false)]
    public class BPMNShape : LabeledShape
    {

        public BPMNLabel BPMNLabel;

        [XmlAttributeAttribute()]
        public System.Xml.XmlQualifiedName bpmnElement;

        [XmlAttributeAttribute()]
        public bool isHorizontal;

        [XmlIgnoreAttribute()]
        public bool isHorizontalSpecified;

        [XmlAttributeAttribute()]
        public bool isExpanded;

        [XmlIgnoreAttribute()]
        public bool isExpandedSpecified;

        [XmlAttributeAttribute()]
        public bool isMarkerVisible;

        [XmlIgnoreAttribute()]
        public bool isMarkerVisibleSpecified;

        [XmlAttributeAttribute()]
        public bool isMessageVisible;

        [XmlIgnoreAttribute()]
        public bool isMessageVisibleSpecified;

        [XmlAttributeAttribute()]
        public ParticipantBandKind participantBandKind;

        [XmlIgnoreAttribute()]
        public bool participantBandKindSpecified;

        [XmlAttributeAttribute()]
        public System.Xml.XmlQualifiedName choreographyActivityShape;
    }

    [XmlIncludeAttribute(typeof(tCallActivity))]
    [XmlIncludeAttribute(typeof(tAdHocSubProcess))]
    [XmlIncludeAttribute(typeof(tTransaction))]
    [XmlIncludeAttribute(typeof(tSubProcess))]
    [XmlIncludeAttribute(typeof(tBusinessRuleTask))]
    [XmlIncludeAttribute(typeof(tManualTask))]
    [XmlIncludeAttribute(typeof(tReceiveTask))]
    [XmlIncludeAttribute(typeof(tScriptTask))]
    [XmlIncludeAttribute(typeof(tSendTask))]
    [XmlIncludeAttribute(typeof(tServiceTask))]
    [XmlIncludeAttribute(typeof(tUserTask))]
    [XmlIncludeAttribute(typeof(tTask))]
    [XmlIncludeAttribute(typeof(tActivity))]
    [XmlIncludeAttribute(typeof(tCallChoreography))]
    [XmlIncludeAttribute(typeof(tChoreographyTask))]
    [XmlIncludeAttribute(typeof(tSubChoreography))]
    [XmlIncludeAttribute(typeof(tChoreographyActivity))]
    [XmlIncludeAttribute(typeof(tBoundaryEvent))]
    [XmlIncludeAttribute(typeof(tIntermediateCatchEvent))]
    [XmlIncludeAttribute(typeof(tStartEvent))]
    [XmlIncludeAttribute(typeof(tCatchEvent))]
    [XmlIncludeAttribute(typeof(tEndEvent))]
    [XmlIncludeAttribute(typeof(tImplicitThrowEvent))]
    [XmlIncludeAttribute(typeof(tIntermediateThrowEvent))]
    [XmlIncludeAttribute(typeof(tThrowEvent))]
    [XmlIncludeAttribute(typeof(tEvent))]
    [XmlIncludeAttribute(typeof(tComplexGateway))]
    [XmlIncludeAttribute(typeof(tEventBasedGateway))]
    [XmlIncludeAttribute(typeof(tExclusiveGateway))]
    [XmlIncludeAttribute(typeof(tInclusiveGateway))]
    [XmlIncludeAttribute(typeof(tParallelGateway))]
    [XmlIncludeAttribute(typeof(tGateway))]
    [GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://www.omg.org/spec/BPMN/20100524/MODEL")]
    [XmlRootAttribute("flowNode", Namespace = "http://www.omg.org/spec/BPMN/20100524/MODEL", IsNullable = false)]
    public abstract class tFlowNode : tFlowElement
    {
        [XmlElementAttribute("incoming")]
        public System.Xml.XmlQualifiedName[] incoming;

        [XmlElementAttribute("outgoing")]
        public System.Xml.XmlQualifiedName[] outgoing;
    }

    [XmlIncludeAttribute(typeof(tDataObject))]
    [XmlIncludeAttribute(typeof(tDataObjectReference))]
    [XmlIncludeAttribute(typeof(tDataStoreReference))]
    [XmlIncludeAttribute(typeof(tCallActivity))]
    [XmlIncludeAttribute(typeof(tAdHocSubProcess))]
    [XmlIncludeAttribute(typeof(tTransaction))]
    [XmlIncludeAttribute(typeof(tSubProcess))]
    [XmlIncludeAttribute(typeof(tBusinessRuleTask))]
    [XmlIncludeAttribute(typeof(tManualTask))]
    [XmlIncludeAttribute(typeof(tReceiveTask))]
    [XmlIncludeAttribute(typeof(tScriptTask))]
    [XmlIncludeAttribute(typeof(tSendTask))]
    [XmlIncludeAttribute(typeof(tServiceTask))]
    [XmlIncludeAttribute(typeof(tUserTask))]
    [XmlIncludeAttribute(typeof(tTask))]
    [XmlIncludeAttribute(typeof(tActivity))]
    [XmlIncludeAttribute(typeof(tCallChoreography))]
    [XmlIncludeAttribute(typeof(tChoreographyTask))]
    [XmlIncludeAttribute(typeof(tSubChoreography))]
    [XmlIncludeAttribute(typeof(tChoreographyActivity))]
    [XmlIncludeAttribute(typeof(tBoundaryEvent))]
    [XmlIncludeAttribute(typeof(tIntermediateCatchEvent))]
    [XmlIncludeAttribute(typeof(tStartEvent))]
    [XmlIncludeAttribute(typeof(tCatchEvent))]
    [XmlIncludeAttribute(typeof(tEndEvent))]
    [XmlIncludeAttribute(typeof(tImplicitThrowEvent))]
    [XmlIncludeAttribute(typeof(tIntermediateThrowEvent))]
    [XmlIncludeAttribute(typeof(tThrowEvent))]
    [XmlIncludeAttribute(typeof(tEvent))]
    [XmlIncludeAttribute(typeof(tComplexGateway))]
    [XmlIncludeAttribute(typeof(tEventBasedGateway))]
    [XmlIncludeAttribute(typeof(tExclusiveGateway))]
    [XmlIncludeAttribute(typeof(tInclusiveGateway))]
    [XmlIncludeAttribute(typeof(tParallelGateway))]
    [XmlIncludeAttribute(typeof(tGateway))]
    [XmlIncludeAttribute(typeof(tFlowNode))]
    [XmlIncludeAttribute(typeof(tSequenceFlow))]
    [GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(Namespace = "http://www.omg.org/spec/BPMN/20100524/MODEL")]
    [XmlRootAttribute("flowElement", Namespace = "http://www.omg.org/spec/BPMN/20100524/MODEL", IsNullable = false)]
    public abstract class tFlowElement : tBaseElement
    {

        public tAuditing auditing;

        public tMonitoring monitoring;

        [XmlElementAttribute("categoryValueRef")]
        public System.Xml.XmlQualifiedName[] categoryValueRef;

        [XmlAttributeAttribute()]
        public string name;
    }

    
    
}
