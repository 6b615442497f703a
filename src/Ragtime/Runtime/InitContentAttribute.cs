using System;

namespace Ragtime.Runtime
{
    /// <summary>
    /// Маркирует метод, в котором выполняется инициализация содержимого БД, когда структура БД готова, но в БД еще ничего не загружено.
    /// В плагинах и сервисе - вызывается после инициализации структуры.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Method)]
    public class InitContentAttribute : Attribute
    {
        /// <summary>
        /// Marks methods that fill database content once the structure is ready but nothing is
        /// loaded yet.
        /// </summary>
        public InitContentAttribute() { }
    }
}
