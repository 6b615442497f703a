/*
 * Turns a built FieldStorage back into an editable Builder: Clone creates the builder, records the
 * source in BasedOn and copies each value through CopyTo; DoValidate holds the checks on the type
 * parameters.
 */
using System;
using Ragtime.Metadata.Design;
using Microsoft.Language.Xml;
using LinqToDB;

using Parser = Ragtime.Metadata.Parser<Ragtime.Metadata.FieldStorage.Builder>;

namespace Ragtime.Metadata
{
    public partial class FieldStorage : Item, IHasName
    {
        public Builder Clone(ItemBuilder owner = null)
        {
            var result = new Builder(owner);
            result.BasedOn = this;
            CopyTo(result);
            return result;
        }

        /// <summary>
        /// init runs after the copy, so any value it sets overrides the one taken from this item.
        /// </summary>
        public Builder Clone(ItemBuilder owner, Action<Builder> init)
        {
            var result = Clone(owner);
            init(result);
            return result;
        }

        public void CopyTo(Builder value)
        {
            value.Stored.Value = Stored;
            value.Name.Value = Name;
            value.Type.Value = Type;
            value.Param.Value = Param;
            value.Param2.Value = Param2;
            value.CanBeNull.Value = CanBeNull;
            value.DefaultValue.Value = DefaultValue;
        }

        public partial class Builder
        {
            void DoValidate(FieldStorage value)
            {
                // A null Param passes, and "max" in any letter case passes; any other Param fails
                // when AsInt, called with int.MinValue as its second argument, gives a value below
                // zero, e.g. "-5". Param2 gets no "max" exception.
                if (value.Param != null && value.Param.ToLower() != "max")
                    ErrorIf(Ragtime.Utils.AsInt(value.Param, int.MinValue) < 0, "Параметр указан неверно: " + value.Param);
                if (value.Param2 != null && Ragtime.Utils.AsInt(value.Param2, int.MinValue) < 0)
                    Error("Параметр указан неверно: " + value.Param2);
            }
        }
    }
}
