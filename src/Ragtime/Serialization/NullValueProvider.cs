using Newtonsoft.Json.Serialization;

namespace Ragtime.Serialization
{
    /// <summary>
    /// Возвращает null на GetValue и ничего не делает в SetValue.
    /// </summary>
    public class NullValueProvider : IValueProvider
    {
        /// <summary>
        /// Used for members that must be written as null and never set on read.
        /// </summary>
        public object GetValue(object target) => null;

        public void SetValue(object target, object value)
        {
        }
    }
}
