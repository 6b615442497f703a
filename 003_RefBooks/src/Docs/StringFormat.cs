namespace Docs
{
    public static class StringFormat
    {
        /// <summary>
        /// Composite formatting on the format string itself: "{0} от {1}".F(no, date) is
        /// string.Format("{0} от {1}", no, date), with the current culture.
        /// </summary>
        public static string F(this string format, params object[] args)
        {
            return string.Format(format, args);
        }
    }
}
