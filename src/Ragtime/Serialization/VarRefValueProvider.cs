/*
 * Exposes a Guid member of the target for serialization. It is hidden as null when the target's
 * type-id member holds a Guid found in the ignore set.
 */
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;

namespace Ragtime.Serialization
{
    public class VarRefValueProvider : IValueProvider
    {
        string _ValueMember;
        string _TypeIdMember;
        /// <summary>
        /// Holds the caller's set by reference, so later changes to it apply here. It must not be
        /// null, since GetValue calls Contains on it.
        /// </summary>
        ISet<Guid> _Ignore;
        public object GetValue(object target)
        {
            var cid = StaticReflection.GetValue<Guid>(target, _TypeIdMember);
            if (_Ignore.Contains(cid))
                return null;
            return StaticReflection.GetValue<Guid>(target, _ValueMember);
        }

        public void SetValue(object target, object value)
        {
            // The value must be a boxed Guid; it is unboxed before being written back through
            // StaticReflection.SetValue.
            StaticReflection.SetValue<Guid>(target, _ValueMember, (Guid)value);
        }

        public static VarRefValueProvider Get(string valueMember, string typeIdMember, ISet<Guid> ignore)
        {
            return new VarRefValueProvider { _ValueMember = valueMember, _TypeIdMember = typeIdMember, _Ignore = ignore };
        }
    }
}
