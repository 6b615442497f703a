/*
 * Turns a raw value into a TypedRef that pairs a reference id with a catalogue type id, and
 * registers itself as the provider under Ref._TypeId. Null and any value that is not a Ref<T>
 * become two empty Guids.
 */
using System;
using Ragtime.Metadata;
using Ragtime.Presentation;
using Ragtime.Runtime;

namespace Ragtime
{
    [Trace]
    class GenericRefPresentation : TypedRefPresentation
    {
        protected override TypedRef GetValue(object rawValue)
        {
            Guid typeId, refId;

            if(rawValue == null)
            {
                typeId = Guid.Empty;
                refId = Guid.Empty;
            }
            else
            {
                var type = rawValue.GetType();

                // Other generic types, and types that are not generic, take the empty-id path.
                if(!(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Ref<>)))
                {
                    typeId = Guid.Empty;
                    refId = Guid.Empty;
                }
                else
                {
                    // The T of Ref<T> is the referenced type, and the catalogue gives its id.
                    var rt = type.GetGenericArguments()[0];
                    typeId = Cataloque.GetId(rt, true);
                    refId = (rawValue as RefLike).Value;
                }
            }

            return new TypedRef(refId, typeId);
        }

        [Init]
        public new static void Initialize()
        {
            Service.RegisterProvider(Ref._TypeId, new GenericRefPresentation());
        }
    }
}
