/*
 * Fallback IAnalyzer and IEditor used when schema data has no recognised notation: the analyzer
 * reports no elements and does nothing, and the editor ignores every change but returns the XML it
 * holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Ragtime.BusinessAnalisys.Schema
{
    internal class NullAnalyzer : IAnalyzer
    {
        public void Analyze(){}
        public IEnumerable<IElement> Elements => Enumerable.Empty<IElement>();
        public IEnumerable<IElement> Terminals => Enumerable.Empty<IElement>(); 
        public IReadOnlyList<IElement> StartEvents => Array.Empty<IElement>(); 
        public IReadOnlyList<IElement> EndEvents => Array.Empty<IElement>();
    }

    internal class NullEditor : IEditor
    {
        private XDocument? _Data;

        public NullEditor(XDocument? data) => _Data = data;
        
        /// <summary>
        /// Returns null when built without a document, as Schema.GetEditor does for blank input.
        /// </summary>
        public string? GetXml() => _Data?.ToString();

        public void ChangeElementType(string id, ElementType value) {}

        public void ChangeElementName(string id, string name) {}
    }
}
