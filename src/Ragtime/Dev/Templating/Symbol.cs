namespace Ragtime.Dev.Templating
{
    /// <summary>
    /// A value that is known only after the whole text is written (an import name, the import list).
    /// The template writes a σ«Key» marker and puts Value in its place at the end.
    /// </summary>
    public abstract class Symbol
    {
        public abstract string Key { get; }

        /// <summary>Text that replaces the marker; symbol processors fill it in.</summary>
        public virtual string Value { get; set; }

        public override string ToString() => Value ?? "";
    }
}
