/*
 * Collects every setting of a metadata field as named Property wrappers, plus nested Storage,
 * Rules and Numerator builders, and turns them into one Field. Build calls Setup first, which
 * installs defaults and value translations that depend on other settings. It then creates the
 * Field, copies each value over in Populate and checks the result in Validate. The built Field is
 * cached, and each of the three steps runs at most once per builder. CopyTo and Refine move
 * settings between builders member by member, static factories return preconfigured builders for
 * named system fields, and GetSupplementaryItems yields the companion fields a field needs.
 */
using Ragtime.Dev;
using Ragtime.Metadata.Design;
using System.Linq.Expressions;
using System;
using Microsoft.Language.Xml;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using Ragtime.Dev.CodeInfo;
#nullable enable

namespace Ragtime.Metadata
{
    public partial class Field
    {
        [DebuggerDisplay("Name: {Name.Value}")]
        public class Builder : FieldBase.Builder, IItemBuilder<Field.Builder, Field>
        {
            /// <summary>
            /// Before Setup, Stored has no Expression-based default yet; DoSetup makes it default
            /// to true only when Expression has no value.
            /// </summary>
            public bool IsStored => Storage.Stored.Value;

            /// <summary>
            /// A field counts as calculated when Expression currently yields a non-empty string.
            /// </summary>
            public bool IsCalculated => Ragtime.Utils.IsNotNullOrEmpty(Expression.Value);

            /// <summary>
            /// DoSetup defaults Stored to true when Expression is unset, so with that default in
            /// place a field is auxiliary mainly when Stored is explicitly false and Expression is
            /// empty.
            /// </summary>
            public bool IsAuxiliary => !IsStored && !IsCalculated;

            /// <summary>
            /// Creates the nested Storage, Rules and Numerator builders with this builder as their
            /// owner, so every field builder has all three before any caller touches them.
            /// </summary>
            public Builder(ItemBuilder? owner) : base(owner)
            {
                Storage = new FieldStorage.Builder(this);
                Rules = new FieldRules.Builder(this);
                Numerator = new Numerator.Builder(this);
            }

            /// <summary>
            /// Runs init only after the chained constructor has created the nested builders, so
            /// init may configure Storage, Rules or Numerator directly.
            /// </summary>
            public Builder(ItemBuilder? owner, Action<Builder> init) : this(owner)
            {
                init(this);
            }

            /// <summary>
            /// Narrows the inherited BasedOn to Field: the getter returns null when the base value
            /// is not a Field, and the setter stores through to the base property.
            /// </summary>
            public new Field? BasedOn
            {
                get => base.BasedOn as Field;
                set => base.BasedOn = value;
            }

            /// <summary>
            /// Настройки хранилища
            /// </summary>
            public FieldStorage.Builder Storage { get; private set;}

            /// <summary>
            /// Выражение, которое задает вычисляемое поле, вычисляемый путь, или фильтр строк.
            /// </summary>
            public Property<string?> Expression {get;private set;} = new("Expression");
            /// <summary>
            /// Default-поле будет показываться в гриде (тоесть в отсутствии параметров сетки показа пользователя)
            /// </summary>
            public Property<bool> Default { get; private set; } = new("Default");
            /// <summary>
            /// Некоторые поля (например, Ver) имеют тенденцию изменяться при каждом сохранении.
            /// Обычно такие поля не хранят существенные данные.
            /// </summary>
            public Property<bool> Unstable { get; private set; } = new("Unstable");
            /// <summary>
            /// Поле, помеченное как RowId, содержит автоматически генерируемый
            /// числовой ключ строки.
            /// </summary>
            public Property<bool> RowId { get; private set; } = new("RowId");
            /// <summary>
            /// Описание возможных сложных правил обработки. По умолчанию -простейшие правила
            /// </summary>
            public FieldRules.Builder Rules { get; private set; }
            /// <summary>
            /// Правило присвоения номера документа.
            /// </summary>
            public Numerator.Builder Numerator { get; private set; }
            /// <summary>
            /// Встроенные поля не могут быть переименованы, для них не поддерживается правило переиментования поля.
            /// </summary>
            public Property<bool> BuiltIn { get; private set; } = new("BuiltIn");
            /// <summary>
            /// Ссылочные поля создаются автоматически ядром при появлении RefTo.
            /// Некоторые встроенные свойства для них могут быть заданы по умолчанию
            /// </summary>
            public Property<bool> IsRef { get; private set; } = new("IsRef");
            /// <summary>
            /// Тип фильтра (для использования в гридах, формах, отчетах).
            /// </summary>
            public Property<string?> FilterType { get; private set; } = new("FilterType");
            /// <summary>
            /// Если true, то к значению этого поля можно применить агрегатрую функцию (то есть вычислить итоги)
            /// </summary>
            public Property<bool?> Totals { get; private set; } = new("Totals");
            /// <summary>
            /// Разрешена вертикальная группировка по значению этого поля (в запросах с агрегатными функциями)
            /// </summary>
            public Property<bool?> Grouping { get; private set; } = new("Grouping");
            /// <summary>
            /// Разрешена горизонтальная группировка по значению этого поля (в запросах с агрегатными функциями)
            /// </summary>
            public Property<bool?> Pivoting { get; private set; } = new("Pivoting");
            /// <summary>
            /// Допустимы агрегатные функции для значения этого поля (через запятую).
            /// </summary>
            public Property<string?> AggFunctions { get; private set; } = new("AggFunctions");
            /// <summary>
            /// Агрегатная функция, используемая по умолчанию.
            /// </summary>
            public Property<AggFunction> AggFunction { get; private set; } = new("AggFunction");
            /// <summary>
            /// Использовать ли значение этого поля для горизонтальной или вертикальной оси.
            /// </summary>
            public Property<ChartDataType> ChartDataType { get; private set; } = new("ChartDataType");
            /// <summary>
            /// Использовать ли это поле для формирования полнотекстового поиска в форме выбора.
            /// </summary>
            public Property<FieldFulltextLookup> FulltextLookup { get; private set; } = new("FulltextLookup");
            /// <summary>
            /// Причина, по которой нельзя использовать это поле.
            /// </summary>
            public Property<string?> DoNotUseReason { get; private set; } = new("DoNotUseReason");
            /// <summary>
            /// Это поле является номером записи. Используется для расчета ширины.
            /// </summary>
            public Property<bool> RecNo { get; private set; } = new("RecNo");
            /// <summary>
            /// Значение этого поля не должно сохраняться при клонировании.
            /// </summary>
            public Property<bool> NonClonable { get; private set; } = new("NonClonable");
            /// <summary>
            /// Код для доступа к виртуальному полю
            /// </summary>
            public Property<string?> VirtualPath { get; private set; } = new("VirtualPath");
            /// <summary>
            /// Источник виртуального поля.
            /// </summary>
            public Property<string?> VirtualPathSource { get; private set; } = new("VirtualPathSource");


            /// <summary>
            /// Yields extra field builders that must exist next to this one: none, one or both of
            /// the two below, in this order.
            /// </summary>
            public override IEnumerable<ItemBuilder> GetSupplementaryItems()
            {
                // A variable-target reference gets a companion type-id field.
                if(RefTo.IsVar)
                    yield return NewTypeIdField();
                // An assigned numerator gets a companion number-reference field.
                if(Numerator.Assigned)
                    yield return NewNumberRefField();
            }

            /// <summary>
            /// Builder for the built-in Ref field: a hidden Guid named Field.REF, marked IsRef,
            /// excluded from cloning, with the IfEmpty rule set to Auto.
            /// </summary>
            public static Builder NewRefField(ItemBuilder? owner)
            {
                return new(owner)
                {
                    BuiltIn = { Value = true },
                    IsRef = { Value = true },
                    Name = { Value = Field.REF },
                    Type = { Value = "Guid" },
                    Rules = { IfEmpty = { Value = FieldNoValueAction.Auto } },
                    NonClonable = { Value = true },
                    Doc =
                    {
                        Summary = { Value = "Ссылка" }
                    },
                    Ui =
                    {
                        Hidden = { Value = FieldHide.@true }
                    }
                };
            }

            /// <summary>
            /// Builder for the Presentation string field; Storage.Param, the UI width and the
            /// read-only flag are given as DefaultValue rather than Value, and too-long values
            /// follow the Truncate rule.
            /// </summary>
            public static Builder NewPresentationField(ItemBuilder? owner)
            {
                return new(owner)
                {
                    Name = { Value = Field.PRESENTATION },
                    Type = { Value = "string" },
                    Storage =
                    {
                        Param =
                        {
                            DefaultValue = "255"
                        }
                    },
                    Rules =
                    {
                        IfTooLong = { Value = FieldTooLongAction.Truncate }
                    },
                    Doc =
                    {
                        Summary = { Value = "Заголовок" }
                    },
                    Ui =
                    {
                        Width = { DefaultValue = 400 },
                        ReadOnly = { DefaultValue = true }
                    }
                };
            }

            /// <summary>
            /// Builder for the hidden FamilyRef Guid field, excluded from cloning; unlike Ref it is
            /// neither BuiltIn nor IsRef.
            /// </summary>
            public static Builder NewFamilyRefField(ItemBuilder? owner)
            {
                return new(owner)
                {
                    Name = { Value = FAMILY_REF },
                    Type = { Value = "Guid" },
                    NonClonable = { Value = true },
                    Ui =
                    {
                        Hidden = { Value = FieldHide.@true }
                    }
                };
            }

            /// <summary>
            /// Builder for the hidden boolean Hidden field.
            /// </summary>
            public static Builder NewHiddenField(ItemBuilder? owner)
            {
                return new(owner)
                {
                    Name = { Value = HIDDEN },
                    Type = { Value = "bool" },
                    Doc =
                    {
                        Summary = { Value = "Признак скрытой записи" }
                    },
                    Ui =
                    {
                        Hidden = { Value = FieldHide.@true }
                    }
                };
            }

            /// <summary>
            /// Builder for the hidden built-in LabelThumbprint Guid field, also marked Internal.
            /// </summary>
            public static Builder NewLabelThumbprintField(ItemBuilder? owner)
            {
                return new(owner)
                {
                    BuiltIn = { Value = true },
                    Name = { Value = LABEL_THUMBPRINT },
                    Type = { Value = "Guid" },
                    Doc =
                    {
                        Summary = { Value = "Отпечаток ярлыка безопасности" }
                    },
                    Internal = { Value = true },
                    Ui =
                    {
                        Hidden = { Value = FieldHide.@true }
                    }
                };
            }

            /// <summary>
            /// Builder for the internal LookupText string field: Storage.Param is set as Value to
            /// "1000", too-long text follows the Truncate rule, and the field is flagged Unstable.
            /// </summary>
            public static Builder NewLookupTextField(ItemBuilder? owner)
            {
                return new(owner)
                {
                    Name = { Value = LOOKUP_TEXT },
                    Type = { Value = "string" },
                    Internal = { Value = true },
                    Storage =
                    {
                        Param = { Value = "1000" }
                    },
                    Rules =
                    {
                        IfTooLong = { Value = FieldTooLongAction.Truncate },
                    },
                    Unstable = { Value = true }
                };
            }

            /// <summary>
            /// Companion type-id field for a variable-target reference. It is created under this
            /// field's owner, not under this field, so it becomes a sibling. Its name is the column
            /// name from GetColName plus "TypeId", and it is hidden only by default.
            /// </summary>
            private Builder NewTypeIdField()
            {
                return new(GetOwner())
                {
                    Name =
                    {
                        Value = GetColName(Name.Value) + "TypeId"
                    },
                    Type =
                    {
                        Value = "Guid"
                    },
                    Ui =
                    {
                        Hidden =
                        {
                            DefaultValue = FieldHide.@true
                        }
                    }
                };
            }

            /// <summary>
            /// Companion field for an assigned numerator, also a sibling under this field's owner.
            /// The name appends "_NumberRef" to the field name, so Number gives Number_NumberRef.
            /// It is an explicitly hidden, nullable Guid.
            /// </summary>
            private Builder NewNumberRefField()
            {
                return new(GetOwner())
                {
                    Name =
                    {
                        Value = Name.Value + "_NumberRef"
                    },
                    Type =
                    {
                        Value = "Guid"
                    },
                    Ui =
                    {
                        Hidden =
                        {
                            Value = FieldHide.@true
                        }
                    },
                    Storage =
                    {
                        CanBeNull =
                        {
                            Value = true
                        }
                    }
                };
            }


            /// <summary>
            /// Итоговый результат билдера (целевой объект).
            /// </summary>
            private Field? ΞResult;

            protected override string GetTitle() => "Field";

            /// <summary>
            /// Returns the cached Field when one exists, so later calls ignore their owner,
            /// collection and index arguments.
            /// </summary>
            public Field Build(Item owner, Ragtime.Metadata.Collection collection, int index)
            {
                if(ΞResult == null)
                {
                    // Setup must come first because it installs the defaults and translations that
                    // Populate reads, such as Stored, Type and the expression rewrite.
                    Setup();
                    ΞResult = new Field(owner, collection, GetKey(), index);
                    ΞResult._Position = _Position;
                    Populate(ΞResult);
                    // Validation sees the fully populated field, including the changes made by
                    // DoPopulate.
                    Validate(ΞResult);
                }
                return ΞResult;
            }

            /// <summary>
            /// Заполняет целевой объект значениями из данного билдера.
            /// </summary>
            /// <param name="result">Целевой объект.</param>
            public void Populate(Field result)
            {
                // Base members are copied first. Each property value is then assigned, and
                // ΞInfo.Set records that builder property alongside it, which Field's indexer
                // later reads back through ΞInfo.Get.
                base.Populate(result);
                result.BuiltIn = BuiltIn.Value;
                result.ΞInfo.Set(BuiltIn);
                result.IsRef = IsRef.Value;
                result.ΞInfo.Set(IsRef);
                result.VirtualPath = VirtualPath.Value;
                result.ΞInfo.Set(VirtualPath);
                result.VirtualPathSource = VirtualPathSource.Value;
                result.ΞInfo.Set(VirtualPathSource);
                // Nested builders are built with the new field as owner, no collection and
                // int.MinValue as index.
                result.Storage = Storage.Build(result, null, int.MinValue);
                result.Expression = Expression.Value;
                result.ΞInfo.Set(Expression);
                result.Default = Default.Value;
                result.ΞInfo.Set(Default);
                result.Rules = Rules.Build(result, null, int.MinValue);
                result.Numerator = Numerator.Build(result, null, int.MinValue);
                result.Unstable = Unstable.Value;
                result.ΞInfo.Set(Unstable);
                result.RowId = RowId.Value;
                result.ΞInfo.Set(RowId);
                result.FilterType = FilterType.Value;
                result.ΞInfo.Set(FilterType);
                result.Totals = Totals.Value;
                result.ΞInfo.Set(Totals);
                result.Grouping = Grouping.Value;
                result.ΞInfo.Set(Grouping);
                result.Pivoting = Pivoting.Value;
                result.ΞInfo.Set(Pivoting);
                result.AggFunctions = AggFunctions.Value;
                result.ΞInfo.Set(AggFunctions);
                result.AggFunction = AggFunction.Value;
                result.ΞInfo.Set(AggFunction);
                result.ChartDataType = ChartDataType.Value;
                result.ΞInfo.Set(ChartDataType);
                result.FulltextLookup = FulltextLookup.Value;
                result.ΞInfo.Set(FulltextLookup);
                result.DoNotUseReason = DoNotUseReason.Value;
                result.ΞInfo.Set(DoNotUseReason);
                result.RecNo = RecNo.Value;
                result.ΞInfo.Set(RecNo);
                result.NonClonable = NonClonable.Value;
                result.ΞInfo.Set(NonClonable);
                // DoPopulate runs last, so its BasedOn type settings are applied on top of
                // everything copied above.
                DoPopulate(result);
            }


            /// <summary>
            /// Признак того, что билдер уже успешно инициализирован (чтобы не вызывать неоднократно).
            /// </summary>
            private bool ΞSetUp;

            /// <summary>
            /// The flag is set before any work, so a repeated or reentrant call returns at once.
            /// Base setup runs first, then the three nested builders, then this class's own
            /// DoSetup.
            /// </summary>
            public void Setup()
            {
                if(ΞSetUp)
                    return;
                ΞSetUp = true;
                base.Setup();
                Storage.Setup();
                Rules.Setup();
                Numerator.Setup();
                DoSetup();
            }

            /// <summary>
            /// Признак того, что билдер уже успешно валидирован (чтобы не вызывать неоднократно).
            /// </summary>
            private bool ΞValidated;

            /// <summary>
            /// Runs the base checks and then DoValidate at most once per builder; the flag is
            /// raised first, so a second call does nothing, even with a different Field.
            /// </summary>
            public void Validate(Field value)
            {
                if(ΞValidated)
                    return;
                ΞValidated = true;
                base.Validate(value);
                DoValidate(value);
            }

            /// <summary>
            /// When no owner is passed, the source builder itself becomes the clone's owner; the
            /// clone receives every setting through CopyTo.
            /// </summary>
            public Field.Builder Clone(ItemBuilder? owner = null)
            {
                var rv = new Field.Builder(owner??this);
                this.CopyTo(rv);
                return rv;
            }

            /// <summary>
            /// Copies base members, then each property and nested builder into the matching member
            /// of the target; the target keeps its own nested builder objects and only receives
            /// values.
            /// </summary>
            public void CopyTo(Field.Builder to)
            {
                base.CopyTo(to);
                BuiltIn.CopyTo(to.BuiltIn);
                IsRef.CopyTo(to.IsRef);
                VirtualPath.CopyTo(to.VirtualPath);
                VirtualPathSource.CopyTo(to.VirtualPathSource);
                Storage.CopyTo(to.Storage);
                Expression.CopyTo(to.Expression);
                Default.CopyTo(to.Default);
                Rules.CopyTo(to.Rules);
                Numerator.CopyTo(to.Numerator);
                Unstable.CopyTo(to.Unstable);
                RowId.CopyTo(to.RowId);
                FilterType.CopyTo(to.FilterType);
                Totals.CopyTo(to.Totals);
                Grouping.CopyTo(to.Grouping);
                Pivoting.CopyTo(to.Pivoting);
                AggFunctions.CopyTo(to.AggFunctions);
                AggFunction.CopyTo(to.AggFunction);
                ChartDataType.CopyTo(to.ChartDataType);
                FulltextLookup.CopyTo(to.FulltextLookup);
                DoNotUseReason.CopyTo(to.DoNotUseReason);
                RecNo.CopyTo(to.RecNo);
                NonClonable.CopyTo(to.NonClonable);
            }

            /// <summary>
            /// Lets each property and nested builder refine itself from the matching member of by,
            /// after the base members, in the same order as CopyTo.
            /// </summary>
            public void Refine(Field.Builder by)
            {
                base.Refine(by);
                BuiltIn.Refine(by.BuiltIn);
                IsRef.Refine(by.IsRef);
                VirtualPath.Refine(by.VirtualPath);
                VirtualPathSource.Refine(by.VirtualPathSource);
                Storage.Refine(by.Storage);
                Expression.Refine(by.Expression);
                Default.Refine(by.Default);
                Rules.Refine(by.Rules);
                Numerator.Refine(by.Numerator);
                Unstable.Refine(by.Unstable);
                RowId.Refine(by.RowId);
                FilterType.Refine(by.FilterType);
                Totals.Refine(by.Totals);
                Grouping.Refine(by.Grouping);
                Pivoting.Refine(by.Pivoting);
                AggFunctions.Refine(by.AggFunctions);
                AggFunction.Refine(by.AggFunction);
                ChartDataType.Refine(by.ChartDataType);
                FulltextLookup.Refine(by.FulltextLookup);
                DoNotUseReason.Refine(by.DoNotUseReason);
                RecNo.Refine(by.RecNo);
                NonClonable.Refine(by.NonClonable);
            }

            /// <summary>
            /// Installs rules that depend on other settings. The defaults given as lambdas are
            /// evaluated when read, so a later change to Expression or Name still reaches Stored,
            /// Storage.Name and Type.
            /// </summary>
            private void DoSetup()
            {
                // A RowId field becomes a hidden, non-nullable Guid whose database default is
                // NewId(); only its name is set as a default.
                if(RowId.Value)
                {
                    Name.DefaultValue = "RowId";
                    Type.Value = "Guid";
                    Storage.CanBeNull.Value = false;
                    Storage.DefaultValue.Value = "NewId()";
                    Ui.Hidden.Value = FieldHide.@true;
                }
                // Turns a bare member path into a lambda and leaves empty values, or text already
                // containing "=>", unchanged: Customer.Name becomes "_ => _.Customer.Name".
                Expression.Translate = (_, value) => !Ragtime.Utils.IsNullOrEmpty(value) && !value.Contains("=>") ? $"_ => _.{value}" : value;
                // Without an Expression, a field is stored by default.
                Storage.Stored.GetDefaultValue = _ => !Expression.HasValue;
                Storage.Name.GetDefaultValue = _ => Name.Value;
                // An unstored calculated field defaults to type object; otherwise no default type
                // is given here, so Type must be set elsewhere or DoValidate reports it.
                Type.GetDefaultValue = _ => Expression.HasValue && !Storage.Stored.Value ? "object" : null;
                // IsAuxiliary is checked once here, after the Stored default above is in place, so
                // the choice is fixed at Setup. For such fields Hidden false maps to List and Form
                // maps to true, while other values pass through.
                if(IsAuxiliary)
                    Ui.Hidden.Translate = (_, v) => v switch
                    {
                        FieldHide.@false => FieldHide.List,
                        FieldHide.Form => FieldHide.@true,
                        _ => v
                    };
                // A record-number field gets a default width of 70.
                if(RecNo.Value)
                    Ui.Width.DefaultValue = 70;
            }

            /// <summary>
            /// Acts only when BasedOn exists and has a value type. That type is set on the built
            /// field, and reference and link target types are copied when BasedOn is a reference or
            /// active link with a known target type.
            /// </summary>
            private void DoPopulate(Field value)
            {
                if(BasedOn?.HasValueType??false)
                {
                    ((IHasType)value).SetType(BasedOn.ValueType); // Явное указание типа
                    if(BasedOn.IsReference)
                        if(BasedOn.RefTo.HasTargetType)
                            ((IHasType)value.RefTo).SetType(BasedOn.RefTo.TargetType);
                    if(BasedOn.IsActiveLink)
                        if(BasedOn.LinkTo.HasTargetType)
                            ((IHasType)value.LinkTo).SetType(BasedOn.LinkTo.TargetType);
                    // Writes the built field's virtual path values back into this builder's
                    // properties.
                    VirtualPath.Value = value.VirtualPath;
                    VirtualPathSource.Value = value.VirtualPathSource;
                }
            }

            /// <summary>
            /// Name and Type must be assigned on every field.
            /// </summary>
            private void DoValidate(Field value)
            {
                // Валидация
                MustBeAssigned(value.Name, Name);
                MustBeAssigned(value.Type, Type);
                // Reference fields get two more checks: nullable storage cannot be combined with a
                // Required reference, and neither IfEmpty nor IfNull may use the Auto rule.
                if(value.IsReference)
                {
                    if(value.Storage.CanBeNull==true && value.RefTo.Required)
                        Error($"{GetFullTitle()}, Ссылочное поле {Name} является nullable, поэтому ссылка не может быть 'Required'");
                    if(value.Rules.IfEmpty == FieldNoValueAction.Auto || value.Rules.IfNull == FieldNoValueAction.Auto)
                        Error($"{GetFullTitle()}:, Ссылочные поля не могут иметь правило 'Auto'. Поле: {Name}");
                }
            }
        }
    }
}
