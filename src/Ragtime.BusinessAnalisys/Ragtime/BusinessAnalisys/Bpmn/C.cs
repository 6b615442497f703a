namespace Ragtime.BusinessAnalisys.Bpmn
{
    /// <summary>
    /// A value paired with the id it is known by (for instance an XML element and its "id"
    /// attribute), for queries that group or index by the id.
    /// </summary>
    internal class C<K, V>
    {
        public C(K id, V value)
        {
            Id = id;
            Value = value;
        }

        public K Id { get; }

        public V Value { get; }
    }
}
