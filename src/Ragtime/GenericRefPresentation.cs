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
            Guid id, ri;

            if(rawValue == null)
            {
                id = Guid.Empty;
                ri = Guid.Empty;
            }
            else
            {
                var type = rawValue.GetType();

                // Only a constructed Ref<T> carries a referenced type; any other value, generic or
                // not, becomes an empty reference, the same as null.
                if(!(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Ref<>)))
                {
                    id = Guid.Empty;
                    ri = Guid.Empty;
                }
                else
                {
                    var rt = type.GetGenericArguments()[0];
                    id = Cataloque.GetId(rt, true);
                    ri = (rawValue as RefLike).Value;
                }
            }

            // Reference identifier comes first, type identifier second; both are Guids, so
            // swapping them still compiles.
            return new TypedRef(ri, id);
        }

        [Init]
        public new static void Initialize()
        {
            Service.RegisterProvider(Ref._TypeId, new GenericRefPresentation());
        }
    }
}
