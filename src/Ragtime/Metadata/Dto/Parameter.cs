using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// Параметр
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class Parameter : FieldBase
        {
                /// <summary>
                /// Обязательно
                /// </summary>
                public bool Required { get; set; }

                /// <summary>
                /// Важные (проставляются в отчетах первыми)
                /// </summary>
                public bool Important { get; set; }

                /// <summary>
                /// Не обязательно проставлять перед открытием отчета (параметр может быть взят из контекста, например пользователя)
                /// </summary>
                public bool Oblivious { get; set; }

                /// <summary>
                /// Признак параметра быстрого доступа
                /// </summary>
                public bool QuickAccess { get; set; }

                /// <summary>
                /// Значение по умолчанию
                /// </summary>
                public string DefaultValue { get; set; }

                /// <summary>
                /// Группа свойств
                /// </summary>
                public string Group { get; set; }

        }

}
