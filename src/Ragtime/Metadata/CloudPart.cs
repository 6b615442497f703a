/*
 * The built form of a cloud part: Name, Caption, Icon and Type as strings with protected setters,
 * filled by CloudPart.Builder.Populate. ΞInfo keeps the per-property state recorded during
 * population, reachable through a selector indexer. Clone creates a builder that points back at
 * this part and holds its values. No name exposes a child item or a child collection.
 */
using System;
using System.Runtime.Serialization;
using System.Linq.Expressions;
using System.Diagnostics;
using Ragtime.Metadata.Design;

#nullable enable
#pragma warning disable 0169,0219,1591

namespace Ragtime.Metadata
{
    /// <summary>
    /// Облако слов
    /// </summary>
    [DataContract, DebuggerDisplay("FullName: {FullName}")]
    public partial class CloudPart: Item, IHasName
    {
    
        /// <summary>
        /// Имя
        /// </summary>
        [DataMember]
        public string Name { get; protected set; }

        /// <summary>
        /// Заголовок
        /// </summary>
        [DataMember]
        public string Caption { get; protected set; }

        /// <summary>
        /// Иконка
        /// </summary>
        [DataMember]
        public string? Icon { get; protected set; }

        /// <summary>
        /// Тип сущности
        /// </summary>
        [DataMember]
        public string? Type { get; protected set; }
    }
                                      
    public partial class CloudPart
    {
        /// <summary>
        /// Filled by Builder.Populate, with one entry per property.
        /// </summary>
        protected PropertyInfo ΞInfo = new PropertyInfo();

        /// <summary>
        /// Protected, so instances come from the nested Builder.
        /// </summary>
        protected CloudPart(Item owner, Metadata.Collection collection, string key, int index) : base(owner, collection, key, index) { }

        /// <summary>
        /// For example, part[_ =&gt; _.Icon] returns the info recorded for Icon.
        /// </summary>
        public IPropertyInfo this [Expression<Func<CloudPart, object>> propertySelector] => ΞInfo.Get(propertySelector);

        /// <summary>
        /// Создать билдер на основе данного объекта.
        /// </summary>
        /// <param name="owner">Владелец</param>
        /// <returns>Билдер</returns>
        public Builder Clone(ItemBuilder owner = null)
        {
            // The builder remembers this part in BasedOn before the values are copied in.
            var b = new Builder(owner);
            b.BasedOn = this;
            CopyTo(b);
            return b;
        }

        /// <summary>
        /// Создать билдер на основе данного объекта, а затем инициализировать его.
        /// </summary>
        /// <param name="owner">Владелец</param>
        /// <param name="init">Функция-инициализатор</param>
        public Builder Clone(ItemBuilder owner, Action<Builder> init)
        {
            var b = Clone(owner);
            // init runs after copying and can override any copied value.
            init(b);
            return b;
        }

        public void CopyTo(Builder value)
        {
            // All four values are written through Value, including a null Icon or Type.
            value.Name.Value            = this.Name;
            value.Caption.Value         = this.Caption;
            value.Icon.Value            = this.Icon;
            value.Type.Value            = this.Type;
        }
        
        protected override Item GetChildItem(string name)
        {
            // Every name hits the discard arm, so a cloud part has no child items.
            return name switch
            {
                _                       => null
            };
        }

        protected override Metadata.Collection GetChildCollection(string name)
        {
            // Likewise, every name yields null, so there are no child collections.
            return name switch
            {
                _                       => null
            };
        }
    }
}

#nullable restore
