namespace Ragtime.Serialization
{
    /// <summary>
    /// How much of a metadata-described object is written. The order matters: code compares the
    /// numeric value ("(int)Depth >= 1" adds traits), so a deeper level has a greater number.
    /// </summary>
    public enum SerializationDepth
    {
        /// <summary>
        /// The object's own stored fields only: no table parts, no auxiliary fields and no traits.
        /// Used for lists and table rows; it is also the default(SerializationDepth).
        /// </summary>
        Object = 0,

        /// <summary>
        /// The whole object: own fields, auxiliary fields, table parts and traits.
        /// </summary>
        Full = 1,
    }
}
