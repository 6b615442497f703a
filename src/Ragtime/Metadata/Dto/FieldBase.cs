using System;
using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        /// <summary>
        /// Базовое свойство метаданных
        /// </summary>
        [GeneratedCode("Ragtime", "0")]
        public class FieldBase : Item
        {
                /// <summary>
                /// Признак ссылочного поля
                /// </summary>
                public bool IsReference { get; set; }

                /// <summary>
                /// Признак типа справочник
                /// </summary>
                public bool IsStaticReference { get; set; }

                /// <summary>
                /// Признак типа объект
                /// </summary>
                public bool IsVarReference { get; set; }

                /// <summary>
                /// Признак ссылочного поля
                /// </summary>
                public bool IsLink { get; set; }

                /// <summary>
                /// Признак типа активная ссылка
                /// </summary>
                public bool IsActiveLink { get; set; }

                /// <summary>
                /// Идентификатор свойства
                /// </summary>
                public Guid Id { get; set; }

                /// <summary>
                /// Идентификатор владельца
                /// </summary>
                public Guid OwnerId { get; set; }

                /// <summary>
                /// Имя столбца
                /// </summary>
                public string ColName { get; set; }

                /// <summary>
                /// Признак обязательности
                /// </summary>
                public bool IsRequired { get; set; }

                /// <summary>
                /// Признак рекомендованности
                /// </summary>
                public bool IsRecommended { get; set; }

                /// <summary>
                /// Признак можно заполнить
                /// </summary>
                public bool IsCalculated { get; set; }

                /// <summary>
                /// Тип значения
                /// </summary>
                public TypeInfo ValueType { get; set; }

                /// <summary>
                /// Имя свойства
                /// </summary>
                public string Name { get; set; }

                /// <summary>
                /// Тип
                /// </summary>
                public string Type { get; set; }

                /// <summary>
                /// Ссылка на экземпляр, которые может содержать свойство
                /// </summary>
                public RefTo RefTo { get; set; }

                /// <summary>
                /// Активная ссылка
                /// </summary>
                public LinkTo LinkTo { get; set; }

                /// <summary>
                /// Содержит Id типа
                /// </summary>
                public bool TypeId { get; set; }

                /// <summary>
                /// Документация
                /// </summary>
                public Documentation Doc { get; set; }

                /// <summary>
                /// Пользовательский интерфейс
                /// </summary>
                public FieldUi Ui { get; set; }

                /// <summary>
                /// Признак того, что тип метаданных не доступен в прикладном коде
                /// </summary>
                public bool Internal { get; set; }

                /// <summary>
                /// Признак секретного свойства
                /// </summary>
                public bool Secret { get; set; }

        }

}
