using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// Группа свойств
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class FieldGroup : Item
        {
                /// <summary>
                /// Имя
                /// </summary>
                public string Name { get; set; }

                /// <summary>
                /// Заголовок
                /// </summary>
                public string Caption { get; set; }

                /// <summary>
                /// Положение
                /// </summary>
                public int Order { get; set; }

                /// <summary>
                /// Группы полей
                /// </summary>
                public FieldGroup[] FieldGroups { get; set; }

                /// <summary>
                /// Свойства
                /// </summary>
                public Field[] Fields { get; set; }

        }

}
