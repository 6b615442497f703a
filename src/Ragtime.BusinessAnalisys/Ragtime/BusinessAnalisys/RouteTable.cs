/*
 * Records which document states are routed along each flow, keeping at most one per document type
 * and instance name in a flow. The set of flows is fixed when the table is built, and calls naming
 * any other flow change nothing or yield an empty sequence.
 */
using System.Collections.Generic;
using System.Linq;

namespace Ragtime.BusinessAnalisys
{
   public class RouteTable
   {
      private DocState[] _Documents;
      private Dictionary<Flow, Dictionary<DocInstanceKey, DocState>> _Data;

      public RouteTable(IEnumerable<DocState> documents, IEnumerable<Flow> flows)
      {
         _Documents = documents.ToArray();
         _Data = flows.ToDictionary(flow => flow, flow => new Dictionary<DocInstanceKey, DocState>());
      }

      public IEnumerable<Flow> Flows { get => _Data.Keys; }
      public IEnumerable<DocState> Documents { get => _Documents; }

      public void AddRoute(DocState doc, Flow flow)
      {
         // A document with the same type and instance name replaces the earlier one in this flow.
         if (_Data.TryGetValue(flow, out var dict))
            dict[doc.Key] = doc;
      }

      public void RemoveRoute(DocState doc, Flow flow) => RemoveRoute(doc.Key, flow);

      public void RemoveRoute(DocInstanceKey docKey, Flow flow)
      {
         if (_Data.TryGetValue(flow, out var dict))
            dict.Remove(docKey);
      }

      public IEnumerable<DocState> GetRouted(Flow flow)
      {
         if (_Data.TryGetValue(flow, out var dict))
            return dict.Values;
      
         return new DocState[0];
      }
   }
}
