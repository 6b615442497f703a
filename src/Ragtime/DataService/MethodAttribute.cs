using System;

namespace Ragtime.DataService
{
    /// <summary>
    /// Marks a static method taking a <see cref="Call"/> as a data service method. Without a name
    /// the method's own name is used. UseDb = false runs the call without a database scope.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class MethodAttribute : Attribute
    {
        public readonly string Name;
        public bool UseDb = true;

        public MethodAttribute()
        {
        }

        public MethodAttribute(string name)
        {
            Name = name;
        }
    }
}
