/*
 * Static helpers for metadata objects: a draft check on the identity fields, and loading an object
 * from a compressed XML string.
 */
using Ragtime.Unit;

namespace Ragtime.Metadata
{
    public static class MetadataObject
    {
        #region Public members
        public static bool IsDraft(IMetadataObject o)
        {
            // A namespace that still holds the literal "NamespaceRequired" counts as missing, the
            // same as a null or empty one.
            return Ragtime.Utils.IsNullOrEmpty(o.Id) || Ragtime.Utils.IsNullOrEmpty(o.Namespace) || o.Namespace == "NamespaceRequired";
        }
        public static IMetadataObject FromCompressed(string value, bool throwException = true)
        {
            return Factory.LoadFromXmlBytes<IMetadataObject>(Factory.Decompress(value), null, throwException);
        }
        #endregion
    }
}
