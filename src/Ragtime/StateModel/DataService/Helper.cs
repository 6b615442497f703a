/*
 * Builds a Json.NET property descriptor that adds a "State" integer to serialized DTOs, read from
 * the entity's state model.
 */
using Newtonsoft.Json.Serialization;

namespace Ragtime.StateModel.DataService
{
    public static class Helper
    {
        public static JsonProperty GetDtoProperty()
        {
            var property = new JsonProperty();
            property.PropertyName = "State";
            property.PropertyType = typeof(int);
            property.ValueProvider = DtoPropertyValueProvider.Instance;
            property.Readable = true;
            property.Writable = true;
            return property;
        }

        private class DtoPropertyValueProvider : IValueProvider
        {
            public static DtoPropertyValueProvider Instance = new DtoPropertyValueProvider();

            object IValueProvider.GetValue(object target)
            {
                // Keeps only the low 8 bits of _State, e.g. 0x0203 gives 3. Targets that are not
                // IHasStateModel give 0.
                return ((target as IHasStateModel)?._State ?? 0) & 0xFF;
            }

            /// <summary>
            /// Empty, so an incoming State value is accepted but ignored during deserialization.
            /// </summary>
            void IValueProvider.SetValue(object target, object value)
            {
            }
        }
    }
}
