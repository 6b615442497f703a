using System;

namespace Ragtime.Metadata
{
    /// <summary>
    /// Where a metadata object comes from: its unit (assembly name), its full metadata name, the
    /// CLR name of the type built from it and, when known, the source file it was built from.
    /// The development tools read the arguments by position.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface, AllowMultiple = false, Inherited = false)]
    public class MetadataLocationAttribute : Attribute
    {
        public MetadataLocationAttribute(string unit, string fullName, string clrName, string sourcePath = null)
        {
            Unit = unit;
            FullName = fullName;
            ClrName = clrName;
            SourcePath = sourcePath;
        }

        public string Unit { get; }

        public string FullName { get; }

        public string ClrName { get; }

        public string SourcePath { get; }
    }
}
