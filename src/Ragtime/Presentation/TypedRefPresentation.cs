using System;
using System.Collections.Generic;
using System.Linq;
using Ragtime.Runtime;

namespace Ragtime.Presentation
{
    /// <summary>
    /// Presents references that carry their own type (TypedRef: reference and type id): each
    /// reference is presented by the provider of its type. Derived classes turn other raw values
    /// into a TypedRef by overriding GetValue.
    /// </summary>
    [Trace]
    public class TypedRefPresentation : ProviderBase<TypedRef>
    {
        /// <summary>
        /// Readiness is decided by the provider of each reference's own type.
        /// </summary>
        public override Boolean Ready => true;

        protected override TypedRef GetValue(Object rawValue) => rawValue as TypedRef;

        protected override Boolean IsEmpty(TypedRef value) => value == null || value.IsEmpty;

        /// <summary>
        /// References are grouped by type, so each type's provider is asked once for all of its
        /// references.
        /// </summary>
        protected override IEnumerable<(TypedRef, String)> GetPresentations(ISet<TypedRef> values, Guid typeId)
        {
            var result = new List<(TypedRef, String)>();
            foreach (var group in values.GroupBy(a => a.TypeId))
            {
                var refs = group.Select(a => a.Ref).ToArray();
                Service.Load(group.Key, refs);
                foreach (var value in group)
                    result.Add((value, Service.Get(group.Key, value.Ref) ?? ""));
            }
            return result;
        }

        [Init]
        public static void Initialize()
        {
            Service.RegisterProvider(TypedRef._TypeId, new TypedRefPresentation());
        }
    }
}
