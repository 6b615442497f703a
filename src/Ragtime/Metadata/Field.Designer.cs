using Ragtime.Dev;
using Ragtime.Metadata.Design;
using System.ComponentModel;
using System.Linq.Expressions;
using System;
using Microsoft.Language.Xml;
#nullable enable

namespace Ragtime.Metadata
{
    public partial class Field
    {
        public class Designer : FieldBase.Designer
        {
            public Designer() : this(null) { }

            private FieldStorage.Designer ΞStorage = new("Storage");
            private FieldRules.Designer ΞRules = new("Rules");
            private Numerator.Designer ΞNumerator = new("Numerator");

            public Designer(string? caption)
            {
                _Caption = caption;
                _Children.Add(ΞStorage);
                _Children.Add(ΞRules);
                _Children.Add(ΞNumerator);
            }

            [Browsable(true)][Description("Выражение для вычисляемого поля")]
            public string? Expression {get; set;}

            [Browsable(true)][Description("Default-поле будет показываться в табличных просмотрах в отсутствии сохраненного состояния")]
            public bool Default {get; set;}

            [Browsable(true)][Description("Нестабильные поля имеют тенденцию изменяться при каждом сохранении. Такие поля обычно не хранят существенные данные. Пример: Ver")]
            public bool Unstable {get; set;}

            [Browsable(true)][Description("Поле, помеченное как RowId, содержит автоматически генерируемый идентификатор строки")]
            public bool RowId { get; set; }

            [Browsable(true)][Description("Тип фильтра (для использования в табличном просмотре)")]
            public string? FilterType {get; set;}

            [Browsable(true)][Description("Если true, то к значению этого поля можно применить агрегатрую функцию (то есть вычислить итоги)")]
            public bool? Totals {get; set;}

            [Browsable(true)][Description("Разрешена вертикальная группировка по значению этого поля")]
            public bool? Grouping {get; set;}

            [Browsable(true)][Description("Разрешена горизонтальная группировка по значению этого поля")]
            public bool? Pivoting { get; set; }

            [Browsable(true)][Description("Допустимые агрегатные функции (через запятую). Значения: см. Ragtime.Metadata.AggFunction")]
            public string? AggFunctions { get; set; }

            [Browsable(true)][Description("Агрегатная функция по умолчанию")]
            public AggFunction AggFunction { get; set; }

            [Browsable(true)][Description("Роль колонки в диаграмме. Значения: Ragtime.Metadata.ChartDataType")]
            public ChartDataType ChartDataType { get; set; }

            [Browsable(true)][Description("Использовать ли это поле для формирования полнотекстового поиска в форме выбора")]
            public FieldFulltextLookup FulltextLookup { get; set; }

            [Browsable(true)][Description("Причина, по которой нельзя использовать это поле")]
            public string? DoNotUseReason {get; set;}

            [Browsable(true)][Description("Это поле является номером записи")]
            public bool RecNo { get; set; }

            [Browsable(true)][Description("Значение этого поля не должно сохраняться при клонировании")]
            public bool NonClonable {get; set; }

            public override bool LoadElement(IXmlElement value, IXmlElement e)
            {
                if(base.LoadElement(value, e))
                    return true;
                else if(e.Name=="Storage")
                {
                    ΞStorage.Load(e);
                    return true;
                }
                else if(e.Name=="Expression")
                {
                    Expression = e.Value;
                    return true;
                }
                else if(e.Name=="Default")
                {
                    Default = Parser<Field.Builder>.ParseBool(e.Value);
                    return true;
                }
                else if(e.Name=="Rules")
                {
                    ΞRules.Load(e);
                    return true;
                }
                else if(e.Name=="Numerator")
                {
                    ΞNumerator.Load(e);
                    return true;
                }
                else if(e.Name=="Unstable")
                {
                    Unstable = Parser<Field.Builder>.ParseBool(e.Value);
                    return true;
                }
                else if(e.Name=="RowId")
                {
                    RowId = Parser<Field.Builder>.ParseBool(e.Value);
                    return true;
                }
                else if(e.Name=="FilterType")
                {
                    FilterType = e.Value;
                    return true;
                }
                else if(e.Name=="Totals")
                {
                    Totals = Parser<Field.Builder>.ParseBool(e.Value);
                    return true;
                }
                else if(e.Name=="Grouping")
                {
                    Grouping = Parser<Field.Builder>.ParseBool(e.Value);
                    return true;
                }
                else if (e.Name == "Pivoting")
                {
                    Pivoting = Parser<Field.Builder>.ParseBool(e.Value);
                    return true;
                }
                else if(e.Name=="AggFunctions")
                {
                    AggFunctions = e.Value;
                    return true;
                }
                else if(e.Name=="AggFunction")
                {
                    AggFunction = Parser<Field.Builder>.ParseEnum<AggFunction>(e.Value);
                    return true;
                }
                else if(e.Name=="ChartDataType")
                {
                    ChartDataType = Parser<Field.Builder>.ParseEnum<ChartDataType>(e.Value);
                    return true;
                }
                else if(e.Name=="FulltextLookup")
                {
                    FulltextLookup = Parser<Field.Builder>.ParseEnum<FieldFulltextLookup>(e.Value);
                    return true;
                }
                else if(e.Name=="DoNotUseReason")
                {
                    DoNotUseReason = e.Value;
                    return true;
                }
                else if(e.Name=="RecNo")
                {
                    RecNo = Parser<Field.Builder>.ParseBool(e.Value);
                    return true;
                }
                else if(e.Name=="NonClonable")
                {
                    NonClonable = Parser<Field.Builder>.ParseBool(e.Value);
                    return true;
                }
                return false;
            }

            public override bool LoadAttribute(string name, string value)
            {
                if(base.LoadAttribute(name, value))
                    return true;
                var at = name?.IndexOf('.')??-1;
                string? i;
                if(at >=0)
                {
                    i = name!.Substring(at+1);
                    name = name.Substring(0, at);
                }
                else
                {
                    i = null;
                }
                if(name==null)
                    throw new ArgumentException("name");
                if(name=="Storage")
                {
                    ΞStorage.LoadAttribute(i, value);
                    return true;
                }
                else if(name=="Expression")
                {
                    if(i!=null)
                        throw new ArgumentException("Bad name: {0}", name);
                    Expression = value;
                    return true;
                }
                else if(name=="Default")
                {
                    if(i!=null)
                        throw new ArgumentException("Bad name: {0}", name);
                    Default = Parser<Field.Builder>.ParseBool(value);
                    return true;
                }
                else if(name=="Rules")
                {
                    ΞRules.LoadAttribute(i, value);
                    return true;
                }
                else if(name=="Numerator")
                {
                    ΞNumerator.LoadAttribute(i, value);
                    return true;
                }
                else if(name=="Unstable")
                {
                    if(i!=null)
                        throw new ArgumentException("Bad name: {0}", name);
                    Unstable = Parser<Field.Builder>.ParseBool(value);
                    return true;
                }
                else if(name=="RowId")
                {
                    if(i!=null)
                        throw new ArgumentException("Bad name: {0}", name);
                    RowId = Parser<Field.Builder>.ParseBool(value);
                    return true;
                }
                else if(name=="FilterType")
                {
                    if(i!=null)
                        throw new ArgumentException("Bad name: {0}", name);
                    FilterType = value;
                    return true;
                }
                else if(name=="Totals")
                {
                    if(i!=null)
                        throw new ArgumentException("Bad name: {0}", name);
                    Totals = Parser<Field.Builder>.ParseBool(value);
                    return true;
                }
                else if(name=="Grouping")
                {
                    if(i!=null)
                        throw new ArgumentException("Bad name: {0}", name);
                    Grouping = Parser<Field.Builder>.ParseBool(value);
                    return true;
                }
                else if (name == "Pivoting")
                {
                    if (i != null)
                        throw new ArgumentException("Bad name: {0}", name);
                    Pivoting = Parser<Field.Builder>.ParseBool(value);
                    return true;
                }
                else if(name=="AggFunctions")
                {
                    if(i!=null)
                        throw new ArgumentException("Bad name: {0}", name);
                    AggFunctions = value;
                    return true;
                }
                else if(name=="AggFunction")
                {
                    if(i!=null)
                        throw new ArgumentException("Bad name: {0}", name);
                    AggFunction = Parser<Field.Builder>.ParseEnum<AggFunction>(value);
                    return true;
                }
                else if(name=="ChartDataType")
                {
                    if(i!=null)
                        throw new ArgumentException("Bad name: {0}", name);
                    ChartDataType = Parser<Field.Builder>.ParseEnum<ChartDataType>(value);
                    return true;
                }
                else if(name=="FulltextLookup")
                {
                    if(i!=null)
                        throw new ArgumentException("Bad name: {0}", name);
                    FulltextLookup = Parser<Field.Builder>.ParseEnum<FieldFulltextLookup>(value);
                    return true;
                }
                else if(name=="DoNotUseReason")
                {
                    if(i!=null)
                        throw new ArgumentException("Bad name: {0}", name);
                    DoNotUseReason = value;
                    return true;
                }
                else if(name=="RecNo")
                {
                    if(i!=null)
                        throw new ArgumentException("Bad name: {0}", name);
                    RecNo = Parser<Field.Builder>.ParseBool(value);
                    return true;
                }
                else if(name=="NonClonable")
                {
                    if(i!=null)
                        throw new ArgumentException("Bad name: {0}", name);
                    NonClonable = Parser<Field.Builder>.ParseBool(value);
                    return true;
                }
                return false;
            }
        }

        public class CollectionDesigner : Design.CollectionDesignerBase<Field.Designer>
        {
            public CollectionDesigner() : this(null) { }

            public CollectionDesigner(string? caption)
            {
                _Caption = caption;
            }

            protected override Icon GetIcon() => ((IDesignNode)new FieldBase.CollectionDesigner()).Icon;
        }
    }
}
