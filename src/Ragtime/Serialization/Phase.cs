namespace Ragtime.Serialization
{
    /// <summary>
    /// Pass of the serializer. Presentations are written in two passes over the same value: the
    /// exploring pass only hands every presentable value to the presentation service, so that the
    /// real pass finds them loaded in bulk.
    /// </summary>
    public enum Phase
    {
        /// <summary>
        /// The real pass: values and presentations are written (and read back when deserializing).
        /// </summary>
        Serialize,

        /// <summary>
        /// The exploring pass: output is discarded, presentations are only loaded.
        /// </summary>
        Explore,
    }
}
