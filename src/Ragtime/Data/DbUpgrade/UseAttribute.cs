using System;

namespace Ragtime.Data.DbUpgrade
{
    /// <summary>
    /// Аттрибурт для описание классов, упоминаемых в там. Если во время ТОРа класс не упоминается, то соотвествующий терйит не будет запущен.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class UseAttribute : Attribute
    {
        #region Public

        /// <summary>
        /// Полное имя типа метаданных
        /// </summary>
        public readonly string FullName;

        /// <summary>
        /// Имя поля. Если не задано, то ссылка на тип метаданных
        /// </summary>
        public readonly string MemberName;

        /// <summary>
        /// memberName may be null, in which case the attribute refers to the metadata type as a
        /// whole.
        /// </summary>
        public UseAttribute(string metadataFullName, string memberName = null)
        {
            FullName = metadataFullName;
            MemberName = memberName;
        }

        #endregion
    }
}
