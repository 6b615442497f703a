using System;
using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// Хранение свойства
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class FieldStorage : Item
        {
                /// <summary>
                /// Хранится в таблице БД
                /// </summary>
                public bool Stored { get; set; }

                /// <summary>
                /// Имя свойства
                /// </summary>
                public string Name { get; set; }

                /// <summary>
                /// Тип данных
                /// </summary>
                public LinqToDB.DataType Type { get; set; }

                /// <summary>
                /// Параметр 1
                /// </summary>
                public string Param { get; set; }

                /// <summary>
                /// Параметр 2
                /// </summary>
                public string Param2 { get; set; }

                /// <summary>
                /// Признак может хранить неопределенные значения
                /// </summary>
                public bool? CanBeNull { get; set; }

                /// <summary>
                /// Значение свойства по умолчанию
                /// </summary>
                public string DefaultValue { get; set; }

        }

}
