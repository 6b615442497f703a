/*
 * Attribute for fields and properties that carries a Reason string set at construction.
 */
using System;

namespace Ragtime.Runtime
{

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class DoNotUseAttribute : Attribute
    {
        public readonly String Reason;

        public DoNotUseAttribute(String reason)
        {
            Reason = reason;
        }
    }
}
