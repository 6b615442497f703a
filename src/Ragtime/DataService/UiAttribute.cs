using System;

namespace Ragtime.Client
{
    /// <summary>
    /// Marks a method callable from the client through the data service: the service is the full
    /// name of the declaring class, the method its name, and the arguments are bound by parameter
    /// name. UseDb = false runs the call without a database scope.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public class UiAttribute : Attribute
    {
        public bool UseDb = true;
    }
}
