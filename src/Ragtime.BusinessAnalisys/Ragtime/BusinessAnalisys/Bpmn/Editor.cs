using Ragtime.BusinessAnalisys.Schema;
using System;
using System.Linq;
using System.Xml.Linq;

namespace Ragtime.BusinessAnalisys.Bpmn
{
    /// <summary>
    /// Edits a BPMN 2.0 diagram in place. Elements are found by their "id" attribute among the
    /// elements of the model namespace; diagram interchange (DI) shapes keep pointing at them, since
    /// ids are never changed. An id the diagram does not hold changes nothing.
    /// </summary>
    internal class Editor
        : IEditor
    {
        static readonly XNamespace nsBpmn = XNamespace.Get("http://www.omg.org/spec/BPMN/20100524/MODEL");

        private readonly XDocument _Data;

        public Editor(XDocument data)
        {
            _Data = data ?? throw new ArgumentException("data");
        }

        /// <summary>
        /// The XML declaration of the source, when it had one, is written first.
        /// </summary>
        public string GetXml()
        {
            return _Data.Declaration == null
                ? _Data.ToString()
                : _Data.Declaration + Environment.NewLine + _Data.ToString();
        }

        /// <summary>
        /// Renames the element to the BPMN element of the type, keeping its attributes and
        /// children. An element that already is of the type keeps its name (a send task stays a
        /// send task when Task is asked for). Attributes only the old element may carry are
        /// dropped: calledElement outside a call, triggeredByEvent outside a sub-process.
        /// </summary>
        public void ChangeElementType(string id, ElementType value)
        {
            var element = Find(id);
            if (element == null)
                return;
            if (Utils.GetElementType(element.Name.LocalName) == value)
                return;
            var localName = Utils.GetLocalName(value);
            if (localName == null)
                throw new ArgumentException($"An element cannot be made of type {value}", nameof(value));

            element.Name = nsBpmn + localName;
            if (value != ElementType.Call)
                element.Attribute("calledElement")?.Remove();
            if (value != ElementType.SubProcess)
                element.Attribute("triggeredByEvent")?.Remove();
        }

        /// <summary>
        /// An empty name removes the "name" attribute.
        /// </summary>
        public void ChangeElementName(string id, string name)
        {
            var element = Find(id);
            if (element == null)
                return;
            element.SetAttributeValue("name", NullOrEmpty.IsNullOrEmpty(name) ? null : name);
        }

        private XElement Find(string id)
        {
            if (NullOrEmpty.IsNullOrEmpty(id) || _Data.Root == null)
                return null;
            return _Data.Root
                .DescendantsAndSelf()
                .FirstOrDefault(a => a.Name.Namespace == nsBpmn && (string)a.Attribute("id") == id);
        }
    }
}
