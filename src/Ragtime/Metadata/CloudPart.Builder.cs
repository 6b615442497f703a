/*
 * Collects the four string settings of a CloudPart and builds one instance from them. Build calls
 * Setup, constructs the part keyed by Name, copies the values in with Populate and checks them
 * with Validate. The result is cached, so later calls return the same object. Setup installs no
 * defaults here, and validation demands only Name and Type. Clone, CopyTo and Refine move settings
 * between builders property by property.
 */
using System;
using System.Linq.Expressions;
using System.Collections.Generic;

#nullable enable
#pragma warning disable 0169,0219,1591

namespace Ragtime.Metadata
{
    public partial class CloudPart
    {
        public partial class Builder: Ragtime.Metadata.ItemBuilder, IItemBuilder<CloudPart.Builder, CloudPart>
        {
            /// <summary>
            /// First built result. While it is set, Build returns it unchanged, whatever arguments
            /// it is given.
            /// </summary>
            private CloudPart? ΞResult;
            /// <summary>
            /// One-shot flags for Setup and Validate.
            /// </summary>
            private bool ΞSetUp;
            private bool ΞValidated;

            public Builder(ItemBuilder owner): base(owner)
            {
            }

            public Builder(ItemBuilder owner, Action<Builder> init): this(owner)
            {
                // Runs after construction, so the callback can set any property.
                init(this);
            }

            /// <summary>
            /// A null name prints as "CloudPart()", while a name of Tags gives "CloudPart(Tags)".
            /// </summary>
            protected override String GetTitle() => "CloudPart("+Name.Value+")";

            /// <summary>
            /// The raw Name value becomes the key passed to the CloudPart constructor.
            /// </summary>
            public override string GetKey() => Name.Value;

            public CloudPart Build(Item owner, Metadata.Collection collection, int index)
            {
                if (ΞResult == null)
                {
                    // Setup only sets its flag here, but the order stays the same as for other
                    // builders: setup, construct, populate, validate.
                    Setup();

                    ΞResult         = new CloudPart(owner, collection, GetKey(), index);
                    // Copies the builder's source position to the new part.
                    ΞResult._Position= this._Position;
                    
                    Populate(ΞResult);
                    Validate(ΞResult);
                }

                return ΞResult;
            }
            
            /// <summary>
            /// Имя
            /// </summary>
            public Property<string?>     Name {get; private set;} = new Property<string?>("Name");

            /// <summary>
            /// Заголовок
            /// </summary>
            public Property<string?>     Caption {get; private set;} = new Property<string?>("Caption");

            /// <summary>
            /// Иконка
            /// </summary>
            public Property<string?>     Icon {get; private set;} = new Property<string?>("Icon");

            /// <summary>
            /// Тип сущности
            /// </summary>
            public Property<string?>     Type {get; private set;} = new Property<string?>("Type");


            /// <summary>
            /// Assigned only by CloudPart.Clone. Builder.Clone leaves it null.
            /// </summary>
            public CloudPart? BasedOn;

            /// <summary>
            /// Выполнить итоговое заполнение результата.
            /// </summary>
            /// <param name="result">Создаваемый объект, подлежащий заполнению в соответствии с данным прототипом</param>
            public void Populate(CloudPart result)
            {
                result.Name             = Name.Value;
                // Each value is paired with ΞInfo.Set so the serializer can later tell which
                // properties are Explicit.
                result.ΞInfo.Set(Name);
                result.Caption          = Caption.Value;
                result.ΞInfo.Set(Caption);
                result.Icon             = Icon.Value;
                result.ΞInfo.Set(Icon);
                result.Type             = Type.Value;
                result.ΞInfo.Set(Type);
            }

            /// <summary>
            /// Выполнить предварительную настройку прототипа перед построением Build.
            /// </summary>
            public void Setup()
            {
                if (ΞSetUp)
                    return;
                // There is nothing else to prepare, but the flag still marks the builder as set
                // up.
                ΞSetUp = true;

            }

            /// <summary>
            /// Выполнить проверку корректности результата.
            /// </summary>
            /// <param name="value">Создаваемый объект, подлежащий проверке</param>
            public void Validate(CloudPart value)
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
                // Without an owner, the copy is owned by this builder.
                var b = new Builder(owner: owner ?? this);
                CopyTo(b);
                return b;
            }

            public void CopyTo(Builder to)
            {
                Name.CopyTo(to.Name);
                Caption.CopyTo(to.Caption);
                Icon.CopyTo(to.Icon);
                Type.CopyTo(to.Type);
            }

            /// <summary>
            /// Дополнить незаполненные значения данного прототипа значениями из прототипа by.
            /// </summary>
            public void Refine(Builder by)
            {
                Name.Refine(by.Name);
                Caption.Refine(by.Caption);
                Icon.Refine(by.Icon);
                Type.Refine(by.Type);
            }


            private void DoValidate(CloudPart value)
            {
                // Name and Type must be assigned. Caption and Icon may stay empty.
                MustBeAssigned(value.Name, Name);
                MustBeAssigned(value.Type, Type);
            }
            
        }
    }
    
}
#nullable restore
