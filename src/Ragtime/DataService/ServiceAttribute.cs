using System;

namespace Ragtime.DataService
{
    /// <summary>
    /// Names the data service whose methods the class holds. On an assembly it only declares that
    /// the assembly provides the service.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly, AllowMultiple = true)]
    public class ServiceAttribute : Attribute
    {
        public readonly string Name;

        public ServiceAttribute(string name)
        {
            Name = name;
        }
    }
}
