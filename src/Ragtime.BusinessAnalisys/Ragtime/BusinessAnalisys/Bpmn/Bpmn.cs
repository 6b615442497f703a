#pragma warning disable 1591

namespace Ragtime.BusinessAnalisys.Bpmn
{
    using System;
	
    
    [System.Serializable()]
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.omg.org/spec/BPMN/20100524/MODEL")]
    [System.Xml.Serialization.XmlRootAttribute("definitions", Namespace="http://www.omg.org/spec/BPMN/20100524/MODEL", IsNullable=false)]
    public partial class tDefinitions {
        

        [System.Xml.Serialization.XmlElementAttribute("import")]
        public tImport[] import;
        
        [System.Xml.Serialization.XmlElementAttribute("extension")]
        public tExtension[] extension;
        
        [System.Xml.Serialization.XmlElementAttribute("rootElement")]
        public tRootElement[] rootElement;
        
        [System.Xml.Serialization.XmlElementAttribute("BPMNDiagram", Namespace="http://www.omg.org/spec/BPMN/20100524/DI")]
        public Ragtime.BusinessAnalisys.Bpmn.BPMNDiagram[] BPMNDiagram;
        
        [System.Xml.Serialization.XmlElementAttribute("relationship")]
        public tRelationship[] relationship;
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="ID")]
        public string id;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string name;
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="anyURI")]
        public string targetNamespace;
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="anyURI")]
        [System.ComponentModel.DefaultValueAttribute("http://www.w3.org/1999/XPath")]
        public string expressionLanguage;
        
        [System.Xml.Serialization.XmlAttributeAttribute(DataType="anyURI")]
        [System.ComponentModel.DefaultValueAttribute("http://www.w3.org/2001/XMLSchema")]
        public string typeLanguage;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string exporter;
        
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string exporterVersion;
        
        [System.Xml.Serialization.XmlAnyAttributeAttribute()]
        public System.Xml.XmlAttribute[] AnyAttr;
        
        public tDefinitions() {
            this.expressionLanguage = "http://www.w3.org/1999/XPath";
            this.typeLanguage = "http://www.w3.org/2001/XMLSchema";
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.omg.org/spec/BPMN/20100524/DI")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [System.Serializable()]
    public enum MessageVisibleKind {
        
        initiating,
        
        non_initiating,
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.omg.org/spec/BPMN/20100524/DI")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [System.Serializable()]
    public enum ParticipantBandKind {
        
        top_initiating,
        
        middle_initiating,
        
        bottom_initiating,
        
        top_non_initiating,
        
        middle_non_initiating,
        
        bottom_non_initiating,
    }
    
    public static partial class Xml
    {

        public const String Bpmn = "http://www.omg.org/spec/BPMN/20100524/MODEL";

        public const String Di = "http://www.omg.org/spec/BPMN/20100524/DI";
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.omg.org/spec/BPMN/20100524/MODEL")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [System.Serializable()]
    public enum tAdHocOrdering {
        
        Parallel,
        
        Sequential,
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.omg.org/spec/BPMN/20100524/MODEL")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [System.Serializable()]
    public enum tAssociationDirection {
        
        None,
        
        One,
        
        Both,
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.omg.org/spec/BPMN/20100524/MODEL")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [System.Serializable()]
    public enum tChoreographyLoopType {
        
        None,
        
        Standard,
        
        MultiInstanceSequential,
        
        MultiInstanceParallel,
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.omg.org/spec/BPMN/20100524/MODEL")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [System.Serializable()]
    public enum tEventBasedGatewayType {
        
        Exclusive,
        
        Parallel,
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.omg.org/spec/BPMN/20100524/MODEL")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [System.Serializable()]
    public enum tGatewayDirection {
        
        Unspecified,
        
        Converging,
        
        Diverging,
        
        Mixed,
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.omg.org/spec/BPMN/20100524/MODEL")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [System.Serializable()]
    public enum tItemKind {
        
        Information,
        
        Physical,
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.omg.org/spec/BPMN/20100524/MODEL")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [System.Serializable()]
    public enum tMultiInstanceFlowCondition {
        
        None,
        
        One,
        
        All,
        
        Complex,
    }
 
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.omg.org/spec/BPMN/20100524/MODEL")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [System.Serializable()]
    public enum tProcessType {
        
        None,
        
        Public,
        
        Private,
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.omg.org/spec/BPMN/20100524/MODEL")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.7.3081.0")]
    [System.Serializable()]
    public enum tRelationshipDirection {
        
        None,
        
        Forward,
        
        Backward,
        
        Both,
    }
}

#pragma warning restore 1591
