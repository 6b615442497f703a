using System;

namespace Ragtime.Metadata
{
    /// <summary>
    /// Ties a type to its metadata. Either the metadata itself travels with the type (gzip-packed
    /// XML in Base64, read by the catalogue only when marked actual), or it is an item inside the
    /// metadata of another type: Location names that type, Path the item (dotted path, e.g.
    /// "TableParts[Node]" or "Parameters"), and Collection tells that the path names a collection
    /// rather than a single item.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface, AllowMultiple = false, Inherited = false)]
    public class MetadataAttribute : Attribute
    {
        public MetadataAttribute(string value, bool actual)
        {
            Value = value;
            Actual = actual;
        }

        public MetadataAttribute(Type location, string path, bool collection = false)
        {
            Location = location;
            Path = path;
            Collection = collection;
        }

        /// <summary>
        /// Packed metadata XML (gzip, Base64); null for an item located in another type.
        /// </summary>
        public string Value { get; }

        /// <summary>
        /// The packed metadata is the current one for the type; metadata kept only for history
        /// (for instance in database upgrade steps) is not actual.
        /// </summary>
        public bool Actual { get; }

        public Type Location { get; }

        public string Path { get; }

        public bool Collection { get; }
    }
}
