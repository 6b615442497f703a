using System;

namespace Ragtime.Metadata
{
    /// <summary>
    /// Marks a property computed from a related record: VirtualPath is the member path read
    /// (e.g. "User.ParentRef") and VirtualPathSource the stored reference field it starts from
    /// (e.g. "UserRef"). The catalogue copies both into the field's metadata.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    public class VirtualFieldAttribute : Attribute
    {
        public VirtualFieldAttribute(string path, string pathSource)
        {
            VirtualPath = path;
            VirtualPathSource = pathSource;
        }

        public string VirtualPath { get; }

        public string VirtualPathSource { get; }
    }
}
