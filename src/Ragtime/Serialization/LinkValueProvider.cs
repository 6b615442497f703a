/*
 * Supplies a serialized value by invoking a private instance method on the target, named by the
 * Name of the field's LinkTo plus "_GetKey". SetValue does nothing.
 */
using System.Reflection;
using Newtonsoft.Json.Serialization;
using Ragtime.Metadata;

namespace Ragtime.Serialization
{
    public class LinkValueProvider : IValueProvider
    {
        private FieldBase _Field;
        private MethodInfo _Method;

        public object GetValue(object target)
        {
            // The method is looked up on the first target's type and cached. Every later target
            // must therefore be of a type that has that same method.
            if (_Method == null)
                _Method = target.GetType().GetMethod(_Field.LinkTo.Name + "_GetKey",
                    BindingFlags.NonPublic | BindingFlags.Instance);
            return _Method.Invoke(target, null);
        }

        public void SetValue(object target, object value)
        {
        }

        public static LinkValueProvider Get(FieldBase field) => new LinkValueProvider { _Field = field };
    }
}
