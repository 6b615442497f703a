using System;

namespace Ragtime.Metadata
{
    /// <summary>
    /// Names the metadata item a type is made from: the type holding the metadata object
    /// (ObjectType, which carries a MetadataAttribute), the item's id and its path inside the
    /// object (empty for the object itself).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface, AllowMultiple = false, Inherited = false)]
    public class MetadataItemAttribute : Attribute
    {
        public MetadataItemAttribute(Type objectType, string id, string path = "")
        {
            ObjectType = objectType;
            Id = Guid.Parse(id);
            Path = path;
        }

        public Type ObjectType { get; }

        public Guid Id { get; }

        public string Path { get; }
    }
}
