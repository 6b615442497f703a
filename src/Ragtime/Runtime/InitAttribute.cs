using System;

namespace Ragtime.Runtime
{

    /// <summary>
    /// Маркирует метод модуля, в котором выполняется инициализация. Может быть вызван без БД.
    /// При переходе на новую версию вызывается последним, после всех инициализаций БД.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Method)]
    public class InitAttribute : Attribute
    {
        /// <summary>
        /// Marks a module's initialization method, which may run without a database and, on
        /// upgrade, after every database initialization.
        /// </summary>
        public InitAttribute() { }
    }
}
