using System;
using Ragtime.Security;

namespace Ragtime.RefObject
{
    /// <summary>
    /// Действие над справочниками
    /// </summary>
    public class AddRemoveEditionAction : IAction
    {
        /// <summary>
        /// Идентификатор действия
        /// </summary>
        public static Guid ID = new Guid("3EE59106-66E9-426E-89C8-BD980A7A72BF");

        /// <summary>
        /// Получить идентификатор действия
        /// </summary>
        public Guid Id => ID;

        /// <summary>
        /// Получить заголовок действия
        /// </summary>
        public string Caption => "Создание и удаление редакций";

        /// <summary>
        /// Получить описание действия
        /// </summary>
        public string Description => "Создание и удаление редакций документа";
    }
}
