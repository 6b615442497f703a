using System;

namespace Ragtime.Runtime
{
    /// <summary>
    /// Маркирует метод, в котором выполняется инициализация структуры БД. В плагинах и сервисе - вызывается до перехода
    /// на новую версию.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Method)]
    public class InitDbAttribute : Attribute
    {
        /// <summary>
        /// Marks methods that set up the database structure, run before the upgrade.
        /// </summary>
        public InitDbAttribute() { }
    }
}
