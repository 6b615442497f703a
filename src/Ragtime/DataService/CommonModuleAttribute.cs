using System;

namespace Ragtime.DataService
{
    /// <summary>
    /// Declares on an assembly the common client module of a service: the service name, the
    /// module that holds its client code and the class within it (either may be null).
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class CommonModuleAttribute : Attribute
    {
        public readonly string Name;
        public readonly string ModuleName;
        public readonly string ClassName;

        public CommonModuleAttribute(string name, string moduleName, string className)
        {
            Name = name;
            ModuleName = moduleName;
            ClassName = className;
        }
    }
}
