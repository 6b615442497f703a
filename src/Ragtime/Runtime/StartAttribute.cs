/*
 * Method attribute with a UseDb flag that defaults to true.
 */
using System;

namespace Ragtime.Runtime
{

    [AttributeUsage(AttributeTargets.Method)]
    public class StartAttribute : Attribute
    {
        public Boolean UseDb = true;

        public StartAttribute()
        {
        }
    }
}
