using Ragtime.Dev;
using System.Linq;
using System.Linq.Expressions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Language.Xml;
using Ragtime.Metadata.Design;
using Ragtime.Dev.CodeInfo;
using System.ComponentModel;
using System.Runtime.Serialization;
#nullable enable

namespace Ragtime.Metadata
{
    [DebuggerDisplay("Name: {Name}")]
    [DataContract]
    public partial class Field: FieldBase
    {
        public const string REF = "Ref";
        public const string PRESENTATION = "Presentation";
        public const string FAMILY_REF = "FamilyRef";
        public const string LABEL_THUMBPRINT = "LabelThumbprint";
        public const string HIDDEN = "Hidden";
        public const string LOOKUP_TEXT = "LookupText";
        public const string NUMBER_REF = "NumberRef";

        private AggFunction[]? _AggFunctions;

        /// <summary>
        /// Whether the field is stored comes only from Storage. A calculated field can also be
        /// stored, and then it is not virtual.
        /// </summary>
        public bool IsStored => Storage.Stored;
        [DataMember] public override bool IsCalculated => Ragtime.Utils.IsNotNullOrEmpty(Expression);
        public bool IsVirtual => IsCalculated && !IsStored;
        public bool IsPureVirtual => IsVirtual && Ragtime.Utils.IsNotNullOrEmpty(VirtualPath);
        /// <summary>
        /// Neither stored nor calculated. The builder moves such fields out of default list and
        /// form views.
        /// </summary>
        public bool IsAuxiliary => !IsStored && !IsCalculated;

        /// <summary>
        /// Parses the comma-separated AggFunctions once and caches the result. Names are trimmed
        /// and case-insensitive, blanks are skipped and duplicates are merged. Example: "sum,
        /// Sum,,count" gives two entries. Null gives an empty list. An unknown name throws
        /// OperationError.
        /// </summary>
        public IReadOnlyList<AggFunction> GetAggFunctions() => Ragtime.Utils.Cached(ref _AggFunctions, () =>
        {
            var rv = new HashSet<AggFunction>();
            if(AggFunctions != null)
                foreach(var f in AggFunctions.Split(',').Select(b => b.Trim()).Where(b => !Ragtime.Utils.IsNullOrEmpty(b)))
                {
                    if(!System.Enum.TryParse<AggFunction>(f, true, out var d))
                        throw new OperationError("4A5074560738", $"Bad AggFunction: {f}");
                    rv.Add(d);
                }
            return rv.ToArray();
        });

        /// <summary>
        /// Makes this field a read-only view of another field reached through the given path. It
        /// takes that field's value type and RefTo and clears its own Type. Each of the five UI
        /// settings keeps this field's value only if it was set explicitly here; otherwise it comes
        /// from the source field.
        /// </summary>
        public void SetupAsPureVirtual(Field field, string path, string pathSource)
        {
            ValueType = field.ValueType;
            Type = null;
            VirtualPath = path;
            VirtualPathSource = pathSource;
            RefTo = field.RefTo;
            // A fresh UI builder is used, so any UI settings not copied below fall back to their
            // defaults.
            var builder = new FieldUi.Builder(null);
            builder.ReadOnly.Value = true;
            builder.Caption.Value = Ui[_ => _.Caption].Explicit ? Ui.Caption : field.Ui.Caption;
            builder.Description.Value = Ui[_ => _.Description].Explicit ? Ui.Description : field.Ui.Description;
            builder.Format.Value = Ui[_ => _.Format].Explicit ? Ui.Format : field.Ui.Format;
            builder.Precision.Value = Ui[_ => _.Precision].Explicit ? Ui.Precision : field.Ui.Precision;
            builder.Hidden.Value = Ui[_ => _.Hidden].Explicit ? Ui.Hidden : field.Ui.Hidden;
            Ui = builder.Build(this, GetCollection(), GetIndex());

        }

        /// <summary>
        /// A null attribute leaves VirtualPath and VirtualPathSource unchanged.
        /// </summary>
        public void SetupAsPureVirtual(VirtualFieldAttribute? attribute)
        {
            if(attribute != null)
            {
                VirtualPath = attribute.VirtualPath;
                VirtualPathSource = attribute.VirtualPathSource;
            }
        }

        /// <summary>
        /// Required means a missing value, whether null or empty, is always an error.
        /// ErrorIfNotDraft only makes the field recommended.
        /// </summary>
        [DataMember] public override bool IsRequired => Rules.IfNull == FieldNoValueAction.Error || Rules.IfEmpty == FieldNoValueAction.Error;

        [DataMember] public override bool IsRecommended => IsRequired
            || Rules.IfNull == FieldNoValueAction.ErrorIfNotDraft
            || Rules.IfEmpty == FieldNoValueAction.ErrorIfNotDraft;

        /// <summary>
        /// Derives defaults for Totals, Grouping, Pivoting, AggFunctions and AggFunction from the
        /// new value type, but only for settings still null or None, so explicit settings are kept.
        /// Then it checks every allowed aggregate against the type. The order matters: Totals feeds
        /// Grouping, Grouping feeds Pivoting, and Totals feeds AggFunctions.
        /// </summary>
        protected override void DoSetType(TypeInfo value)
        {
            base.DoSetType(value);
            // A float type switches totals on by default; any other type switches them off,
            // because `??=` then stores false.
            Totals ??= ValueType.IsFloat;
            // Date-like values at maximum granularity never group by default. Otherwise grouping
            // is the opposite of Totals, so a totalled float is not a grouping key by default.
            if(Grouping == null)
                if(ValueType.IsDateLike && Rules.Granularity == Ragtime.DateGranularity.Max)
                    Grouping = false;
                else
                    Grouping = Totals is not null
                        ? !(bool)Totals
                        : null;
            if(Pivoting == null)
                Pivoting = Grouping;
            // Clears the cached parsed list so that GetAggFunctions re-reads AggFunctions after it
            // may have been filled in below.
            _AggFunctions = null;
            // A field with totals and no explicit list is allowed every known aggregate, joined
            // with commas.
            if(AggFunctions == null)
                if(Totals == true)
                    AggFunctions = Ragtime.Utils.Join(Ragtime.Metadata.AggFunctions.GetAllNames(), ",");
            // With no default aggregate, the first listed name becomes the default. A name that
            // does not parse leaves it as None instead of throwing here.
            if(AggFunction == AggFunction.None)
            {
                var agg = (AggFunctions ?? "").Split(new[] { ',' },
                    StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                if(agg != null)
                    if(System.Enum.TryParse<AggFunction>(agg, true, out var f))
                        AggFunction = f;
            }
            // Runs after the defaults are filled in, so both the derived list and an explicit list
            // are checked. An incompatible function raises OperationError.
            foreach(var f in GetAggFunctions())
                OperationError.ThrowIf(!Ragtime.Metadata.AggFunctions.IsCompatible(f, value), "B140D60CA4C4",
                    $"Тип поля {Name} {value.FullName} не совместим с агрегатной функцией {f}");
        }

        protected override void DoSetCodeInfo(Ragtime.Dev.CodeInfo.Field value)
        {
            base.DoSetCodeInfo(value);
            VirtualPath = value.VirtualPath;
            VirtualPathSource = value.VirtualPathSource;
        }

        protected Field(Item owner, Ragtime.Metadata.Collection collection, string key, int index) : base(owner, collection, key, index)
        {
        }

        /// <summary>
        /// Поле является частью определения объекта (является встроенным).
        /// Встроенные поля должны иметь соответствующие атрибуты DataContract/DataMember. Встроенным
        /// может быть только PhysicalField!
        /// </summary>
        [DataMember] public bool BuiltIn { get; protected set; }

        /// <summary>
        /// Ссылочное поле
        /// </summary>
        [DataMember] public bool IsRef { get; protected set; }

        /// <summary>
        /// Код для доступа к виртуальному полю
        /// </summary>
        [DataMember] public string? VirtualPath { get; protected set; }

        /// <summary>
        /// Источник виртуального поля.
        /// </summary>
        [DataMember] public string? VirtualPathSource { get; protected set; }

        /// <summary>
        /// Выражение, которое задает вычисляемое поле, вычисляемый путь, или фильтр строк.
        /// </summary>
        [DataMember] public string? Expression { get; protected set;}

        /// <summary>
        /// Требование хранения в БД.
        /// !!! Это требование является оптимистичным. В случае, если для поля заданы нетривиальные (ограничивающие)
        /// правила Rules, то это поле будет гарантировано храниться в основной таблице объекта. Иначе возможно
        /// сохранение вместе с другими аналогичными полями в отдельной таблице - в колончатом формате.
        /// </summary>
        [DataMember] public FieldStorage Storage { get; protected set; }

        /// <summary>
        /// Default-поле будет отображаться в гриде
        /// </summary>
        [DataMember] public bool Default { get; protected set; }

        /// <summary>
        /// Правила обработки
        /// </summary>
        [DataMember] public FieldRules Rules { get; protected set; }

        /// <summary>
        /// Правило присвоения номера документа.
        /// </summary>
        [DataMember] public Numerator Numerator { get; protected set; }

        /// <summary>
        /// Нестабильные поля имеют тенденцию изменяться при каждом сохранении.
        /// </summary>
        [DataMember] public bool Unstable { get; protected set; }

        [DataMember] public bool RowId {get;protected set;}

        /// <summary>
        /// Тип фильтра (для использования в Grid-е).
        /// </summary>
        [DataMember] public string? FilterType { get; protected set; }

        /// <summary>
        /// Если true, то к значению этого поля можно применить агрегатрую функцию
        /// (то есть вычислить итоги).
        /// </summary>
        [DataMember] public bool? Totals { get; protected set; }

        /// <summary>
        /// Разрешена вертикальная группировка по значению этого поля (в запросах с агрегатными функциями)
        /// </summary>
        [DataMember] public bool? Grouping { get; protected set; }

        /// <summary>
        /// Разрешена горизонтальная группировка по значению этого поля (в запросах с агрегатными функциями)
        /// </summary>
        [DataMember] public bool? Pivoting { get; protected set; }

        /// <summary>
        /// Допустимые агрегатные функции для значения этого поля.
        /// </summary>
        [DataMember] public string? AggFunctions { get; protected set; }

        /// <summary>
        /// Агрегатная функция, используемая по умолчанию.
        /// </summary>
        [DataMember] public AggFunction AggFunction { get; protected set; }

        /// <summary>
        /// Роль колонки в диаграмме.
        /// </summary>
        [DataMember] public ChartDataType ChartDataType { get; protected set; }

        /// <summary>
        /// Использовать ли это поле для формирования полнотекстового поиска.
        /// </summary>
        [DataMember] public FieldFulltextLookup FulltextLookup { get; protected set; }

        /// <summary>
        /// Причина, по которой нельзя использовать это поле.
        /// </summary>
        [DataMember] public string? DoNotUseReason { get; protected set; }

        /// <summary>
        /// Поле является номером записи. Используется для автоматического расчета ширины.
        /// </summary>
        [DataMember] public bool RecNo { get; protected set; }

        [DataMember] public bool NonClonable { get; protected set; }

        /// <summary>
        /// Gives metadata about a property, such as whether it was set explicitly. The serializer
        /// uses this to write only explicit values.
        /// </summary>
        public IPropertyInfo this[System.Linq.Expressions.Expression<Func<Field, object>> propertySelector] => ΞInfo.Get<Field>(propertySelector);

        /// <summary>
        /// BasedOn is set so that DoPopulate can carry over the resolved type of this field into
        /// the copy.
        /// </summary>
        public Field.Builder Clone(ItemBuilder? owner = null)
        {
            var rv = new Field.Builder(owner) { BasedOn = this };
            CopyTo(rv);
            return rv;
        }

        public Field.Builder Clone(ItemBuilder? owner, Action<Field.Builder> init)
        {
            var rv = Clone(owner);
            init(rv);
            return rv;
        }

        /// <summary>
        /// Copies resolved values into the builder. All values are assigned as Value, so after the
        /// copy they count as explicit there, even ones that were defaults here.
        /// </summary>
        public void CopyTo(Field.Builder value)
        {
            base.CopyTo(value);
            value.BuiltIn.Value = BuiltIn;
            value.IsRef.Value = IsRef;
            value.VirtualPath.Value = VirtualPath;
            value.VirtualPathSource.Value = VirtualPathSource;
            Storage.CopyTo(value.Storage);
            value.Expression.Value = Expression;
            value.Default.Value = Default;
            Rules.CopyTo(value.Rules);
            Numerator.CopyTo(value.Numerator);
            value.Unstable.Value = Unstable;
            value.RowId.Value = RowId;
            value.FilterType.Value = FilterType;
            value.Totals.Value = Totals;
            value.Grouping.Value = Grouping;
            value.Pivoting.Value = Pivoting;
            value.AggFunctions.Value = AggFunctions;
            value.AggFunction.Value = AggFunction;
            value.ChartDataType.Value = ChartDataType;
            value.FulltextLookup.Value = FulltextLookup;
            value.DoNotUseReason.Value = DoNotUseReason;
            value.RecNo.Value = RecNo;
            value.NonClonable.Value = NonClonable;
        }

        /// <summary>
        /// Child item lookup by element name. Only Storage, Rules and Numerator are nested items,
        /// and there are no child collections.
        /// </summary>
        protected override Item? GetChildItem(string name)
        {
            switch(name)
            {
                case "Storage":
                    return Storage;
                case "Rules":
                    return Rules;
                case "Numerator":
                    return Numerator;
                default:
                    return null;
            }
        }

        protected override Ragtime.Metadata.Collection? GetChildCollection(string name) => null;
    }
}
