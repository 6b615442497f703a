/*
 * Collects a chart's settings as Property values and turns them into one Chart instance. Build
 * runs Setup first so defaults such as the sum aggregation are in place, then constructs the Chart
 * keyed by Name, copies every value across in Populate and checks the result in Validate. The
 * result is cached, so later calls return the same object. Fields is a nested builder owned by
 * this one and takes part in setup, building, copying and refining. Clone and CopyTo duplicate the
 * settings into another builder, and Refine fills the unset ones from a second builder.
 */
using System;
using System.Linq.Expressions;
using System.Collections.Generic;

#nullable enable
#pragma warning disable 0169,0219,1591

namespace Ragtime.Metadata
{
    public partial class Chart
    {
        public partial class Builder: Ragtime.Metadata.ItemBuilder, IItemBuilder<Chart.Builder, Chart>
        {
            /// <summary>
            /// Cached result of the first Build. Once it is set, Build skips setup, population and
            /// validation and returns it, even when called with a different owner, collection or
            /// index.
            /// </summary>
            private Chart? ΞResult;
            /// <summary>
            /// Guard flags that make Setup and Validate run at most once per builder.
            /// </summary>
            private bool ΞSetUp;
            private bool ΞValidated;

            public Builder(ItemBuilder owner): base(owner)
            {
                // The nested field-name builder is created here with this builder as owner, so it
                // already exists before any init callback or parser touches Fields.
                Fields = new FieldNames.Builder(owner: this);
            }

            public Builder(ItemBuilder owner, Action<Builder> init): this(owner)
            {
                // Runs after the chained constructor, so the callback sees a ready Fields builder
                // and may set any property.
                init(this);
            }

            /// <summary>
            /// Name is read without a check. String concatenation treats a null name as empty,
            /// giving "Chart()", while a name of Sales gives "Chart(Sales)".
            /// </summary>
            protected override String GetTitle() => "Chart("+Name.Value+")";

            /// <summary>
            /// The key handed to the Chart constructor in Build is the raw Name value.
            /// </summary>
            public override string GetKey() => Name.Value;

            public Chart Build(Item owner, Metadata.Collection collection, int index)
            {
                if (ΞResult == null)
                {
                    // Setup must come before Populate because DoSetup installs defaults that
                    // Populate then reads through Value.
                    Setup();

                    ΞResult         = new Chart(owner, collection, GetKey(), index);
                    // Carries the builder's source position over to the built item.
                    ΞResult._Position= this._Position;
                    
                    Populate(ΞResult);
                    // Validation runs on the populated object, because DoValidate inspects the
                    // built values rather than the builder properties.
                    Validate(ΞResult);
                }

                return ΞResult;
            }
            
            /// <summary>
            /// Имя
            /// </summary>
            public Property<string?>     Name {get; private set;} = new Property<string?>("Name");

            /// <summary>
            /// Тип диаграммы
            /// </summary>
            public Property<ChartType>   Type {get; private set;} = new Property<ChartType>("Type");

            /// <summary>
            /// Заголовок
            /// </summary>
            public Property<string?>     Title {get; private set;} = new Property<string?>("Title");

            /// <summary>
            /// Поля
            /// </summary>
            public FieldNames.Builder    Fields {get; private set;}

            /// <summary>
            /// Функция агрегации
            /// </summary>
            public Property<AggFunction>    AggFunction {get; private set;} = new Property<AggFunction>("AggFunction");

            /// <summary>
            /// Set by Chart.Clone to the chart the builder was copied from. Builder.Clone and
            /// CopyTo here leave it unset on the new builder.
            /// </summary>
            public Chart? BasedOn;

            /// <summary>
            /// Выполнить итоговое заполнение результата.
            /// </summary>
            /// <param name="result">Создаваемый объект, подлежащий заполнению в соответствии с данным прототипом</param>
            public void Populate(Chart result)
            {
                result.Name             = Name.Value;
                // Each assignment is paired with ΞInfo.Set on the same Property, which records its
                // state on the result. The serializer later asks that record whether a value is
                // Explicit.
                result.ΞInfo.Set(Name);
                result.Type             = Type.Value;
                result.ΞInfo.Set(Type);
                result.Title            = Title.Value;
                result.ΞInfo.Set(Title);
                // Fields has no collection of its own, so it is built with a null collection and
                // int.MinValue as the index.
                result.Fields           = Fields.Build(result, null, int.MinValue);
                result.AggFunction      = AggFunction.Value;
                result.ΞInfo.Set(AggFunction);
            }

            /// <summary>
            /// Выполнить предварительную настройку прототипа перед построением Build.
            /// </summary>
            public void Setup()
            {
                if (ΞSetUp)
                    return;
                ΞSetUp = true;

                // The nested builder is set up first, then this builder's own defaults.
                Fields.Setup();

                DoSetup();
            }

            /// <summary>
            /// Выполнить проверку корректности результата.
            /// </summary>
            /// <param name="value">Создаваемый объект, подлежащий проверке</param>
            public void Validate(Chart value)
            {
                if (ΞValidated)
                    return;
                ΞValidated = true;

                DoValidate(value);
            }

            /// <summary>
            /// Копировать настройки данного билдера в новый.
            /// </summary>
            /// <param name="owner">Новый владелец</param>
            /// <returns>Новый билдер</returns>
            public Builder Clone(ItemBuilder? owner = null)
            {
                // With no owner given, the copy is owned by this builder itself, and BasedOn is
                // not carried over.
                var b = new Builder(owner: owner ?? this);
                CopyTo(b);
                return b;
            }

            public void CopyTo(Builder to)
            {
                Name.CopyTo(to.Name);
                Type.CopyTo(to.Type);
                Title.CopyTo(to.Title);
                           // Fields copies through its own builder, so the nested field names go
                           // into the target's existing Fields builder.
                           Fields.CopyTo(to.Fields);
                AggFunction.CopyTo(to.AggFunction);
            }

            /// <summary>
            /// Дополнить незаполненные значения данного прототипа значениями из прототипа by.
            /// </summary>
            public void Refine(Builder by)
            {
                Name.Refine(by.Name);
                Type.Refine(by.Type);
                Title.Refine(by.Title);
                           // Fields delegates to the nested builder's own Refine instead of a
                           // single property.
                           Fields.Refine(by.Fields);
                AggFunction.Refine(by.AggFunction);
            }

            private void DoSetup()
            {
                // Sets sum as the AggFunction default. It runs inside Setup, so it is in place
                // before Populate reads the value.
                AggFunction.DefaultValue = Ragtime.Metadata.AggFunction.sum;
            }

            private void DoValidate(Chart value)
            {
                // Name must be assigned. A chart type of None or an empty field list is reported
                // as an error with the matching message.
                MustBeAssigned(value.Name, Name);
                ErrorIf(value.Type == ChartType.None,               "Не указан тип диаграммы (Type)");
                ErrorIf(value.Fields.IsEmpty,                       "Требуется указать поля (Fields)");
            }
        }
    }
    
}

#nullable restore
