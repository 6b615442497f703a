/*
 * Builds a TypedRef for serialization from two Guid members of the target, named at construction
 * and read through StaticReflection. SetValue discards incoming values.
 */
using Newtonsoft.Json.Serialization;
using System;

namespace Ragtime.Serialization
{
    public class TypedRefValueProvider : IValueProvider
    {
        string _ValueMember;
        string _TypeIdMember;

        public object GetValue(object target)
        {
            var cid = StaticReflection.GetValue<Guid>(target, _TypeIdMember);
            var vid = StaticReflection.GetValue<Guid>(target, _ValueMember);
            // The value member's Guid goes first and the type id second.
            return new TypedRef(vid, cid);
        }

        public void SetValue(object target, object value)
        {
            return;
        }

        public static TypedRefValueProvider Get(string valueMember, string typeIdMember)
        {
            return new TypedRefValueProvider { _ValueMember = valueMember, _TypeIdMember = typeIdMember };
        }
    }
}
