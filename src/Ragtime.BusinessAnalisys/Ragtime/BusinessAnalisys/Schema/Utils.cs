/*
 * Picks analyzer and editor implementations for schema XML by the root element's namespace, and
 * classifies element types. Blank data gets the null implementations without parsing; the BPMN 2.0
 * model namespace selects the Bpmn classes; any other namespace falls back to the null ones, with
 * the editor keeping the parsed document.
 */
#nullable enable
using System;

namespace Ragtime.BusinessAnalisys.Schema
{
    public class Schema{
        public static IAnalyzer GetAnalyzer(Guid @ref, string? data, bool diveInSubprocesses, bool diveInCalls){
        if (NullOrEmpty.IsNullOrWhiteSpace(data)) return new NullAnalyzer();
        // XDocument.Parse throws on malformed XML, so non-blank invalid data raises an exception
        // instead of falling back.
        var xml = System.Xml.Linq.XDocument.Parse(data);
        return xml.Root!.Name.NamespaceName switch{
            "http://www.omg.org/spec/BPMN/20100524/MODEL" => new Bpmn.Analyzer(@ref, xml, diveInSubprocesses, diveInCalls),
            _ =>   new NullAnalyzer() 
        };
    }

        public static IEditor GetEditor(string? data){
            if(NullOrEmpty.IsNullOrWhiteSpace(data))
                return new NullEditor(null);
            var xml = System.Xml.Linq.XDocument.Parse(data);
            return xml.Root!.Name.NamespaceName switch{
                "http://www.omg.org/spec/BPMN/20100524/MODEL" => new Bpmn.Editor(xml),
                _ => new NullEditor(xml)
            };
        }
    }

    public static class Utils{
        public static bool IsOperation(ElementType value){
            return value == ElementType.Task
                || value == ElementType.UserTask
                || value == ElementType.UserCallTask
                || value == ElementType.Call;
        }

        /// <summary>
        /// Call counts as both an operation and a container, while SubProcess is only a container.
        /// </summary>
        public static bool IsContainer(ElementType type) => type switch{
            ElementType.SubProcess => true,
            ElementType.Call => true,
            _ => false
        };
    }
}
