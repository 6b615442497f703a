/*
 * The built form of a chart. Its properties have protected setters and are filled by
 * Chart.Builder.Populate. Alongside the values, ΞInfo keeps per-property state recorded during
 * population, reachable through an indexer that takes a property selector. Clone goes the other
 * way, creating a builder that points back at this chart and carries its values. GetChildItem
 * exposes Fields by name, and no name yields a child collection.
 */
using System;
using System.Runtime.Serialization;
using System.Linq.Expressions;
using System.Collections.Generic;
using Ragtime.Metadata.Design;

#nullable enable
#pragma warning disable 0169,0219,1591

namespace Ragtime.Metadata
{
    /// <summary>
    /// Диаграмма
    /// </summary>
    [DataContract]
    public partial class Chart: Item, IHasName
    {
    
        /// <summary>
        /// Имя
        /// </summary>
        [DataMember]
        public string Name { get; protected set; }

        /// <summary>
        /// Тип диаграммы
        /// </summary>
        [DataMember]
        public ChartType Type { get; protected set; }

        /// <summary>
        /// Заголовок
        /// </summary>
        [DataMember]
        public string Title { get; protected set; }

        /// <summary>
        /// Поля
        /// </summary>
        [DataMember]
        public FieldNames Fields { get; protected set; }

        /// <summary>
        /// Функция агрегации
        /// </summary>
        [DataMember]
        public AggFunction AggFunction { get; protected set; }
    }
                                      
    public partial class Chart
    {
        /// <summary>
        /// Filled by Builder.Populate, with one Set per scalar property. Fields gets no entry.
        /// </summary>
        protected PropertyInfo ΞInfo = new PropertyInfo();

        /// <summary>
        /// Protected, so charts are created through the nested Builder rather than directly.
        /// </summary>
        protected Chart(Item owner, Metadata.Collection collection, string key, int index) : base(owner, collection, key, index) { }

        /// <summary>
        /// For example, chart[_ =&gt; _.Title] returns the info recorded for Title, which the
        /// serializer checks for Explicit.
        /// </summary>
        public IPropertyInfo this [Expression<Func<Chart, object>> propertySelector] => ΞInfo.Get(propertySelector);

        /// <summary>
        /// Создать билдер на основе данного объекта.
        /// </summary>
        /// <param name="owner">Владелец</param>
        /// <returns>Билдер</returns>
        public Builder Clone(ItemBuilder owner = null)
        {
            // The new builder gets BasedOn pointing at this chart, and then every value is copied
            // in.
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
            // init runs after the copy, so anything it sets overrides the copied values.
            init(b);
            return b;
        }

        public void CopyTo(Builder value)
        {
            // Every scalar is written through Value. Fields copies into the builder's existing
            // nested Fields builder.
            value.Name.Value            = this.Name;
            value.Type.Value            = this.Type;
            value.Title.Value           = this.Title;
                                        Fields.CopyTo(value.Fields);
            value.AggFunction.Value     = this.AggFunction;
        }
        
        protected override Item GetChildItem(string name)
        {
            switch (name)
            {
                // Fields is the only child item, and any other name gives null.
                case "Fields"           : return Fields;
                default                 : return null;
            }
        }

        protected override Metadata.Collection GetChildCollection(string name)
        {
            // Every name falls to the discard arm, so a chart has no child collections.
            return name switch
            {
                _                       => null
            };
        }
    }
}

#nullable restore
