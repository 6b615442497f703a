/*
 * Base for providers that turn values of one type into display strings. Raw values may be single
 * objects or arrays; each element is cast with GetValue, empty ones are dropped, the rest are
 * split by Batch, and each batch goes as a set to the derived GetPresentations. Its pairs fill one
 * dictionary, from which an Item is built for every raw value. GetKey flattens values the same way
 * into a string key.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Ragtime.Metadata;

namespace Ragtime.Presentation
{
    [Trace]
    public abstract class ProviderBase<ValueType> : IProvider
    {
        /// <summary>
        /// Производит преобразование значения из источника к типу значения провайдера.
        /// </summary>
        protected virtual ValueType GetValue(object rawValue) => (ValueType)rawValue;


        /// <summary>
        /// Empty values map to "", the same key IProvider.GetKey gives a null value.
        /// </summary>
        protected virtual String GetKey(ValueType value) => IsEmpty(value) ? "" : value.ToString();

        /// <summary>
        /// Разбивает значения на пакеты по 1000 элементов.
        /// </summary>
        protected virtual IEnumerable<IEnumerable<ValueType>> Batch(IEnumerable<ValueType> values)
            => values.Batch(1000);

        /// <summary>
        /// Истина, если значение пустое (равно значению по умолчанию).
        /// </summary>
        protected virtual bool IsEmpty(ValueType value) => EqualityComparer<ValueType>.Default.Equals(value, default);

        #region Implemetation of IProvider

        /// <summary>
        /// An array gives each element's key joined by ";". For example, an int array [3, 0, 7]
        /// gives "3;;7", because 0 is empty.
        /// </summary>
        String IProvider.GetKey(Object value)
        {
            // GetValue is a plain cast by default, so an element of the wrong type throws
            // InvalidCastException.
            if (value == null)
                return "";
            if (!value.GetType().IsArray) 
                return GetKey(GetValue(value));
            var res = new List<String>();
            foreach (object v in (value as Array))
                res.Add(GetKey(GetValue(v)));
            return res.Join(";");
        }

        /// <summary>
        /// Returns one Item per entry of rawValues, in the set's enumeration order. A null entry is
        /// included and gets "". typeId is only passed on to GetPresentations.
        /// </summary>
        IReadOnlyList<Item> IProvider.Get(
            Guid typeId,
            HashSet<Object> rawValues)
        {
            // Nulls and empty values are left out here, so GetPresentations is never asked about
            // them. Array elements are flattened into the same list.
            var values = new List<ValueType>();
            foreach (var rawValue in rawValues)
            {
                if (rawValue == null)
                    continue;
                if (!rawValue.GetType().IsArray)
                {
                    var value = GetValue(rawValue);
                    if (!IsEmpty(value))
                        values.Add(value);
                }
                else
                    foreach (var item in rawValue as Array)
                    {
                        var value = GetValue(item);
                        if (!IsEmpty(value))
                            values.Add(value);
                    }
            }
            // A later pair overwrites an earlier one for the same value. A value that
            // GetPresentations leaves out simply has no entry.
            var presentations = new Dictionary<ValueType, String>();
            // Each batch becomes a HashSet, so a value repeated within one batch is asked about
            // once.
            foreach (var batch in Batch(values))
                foreach (var pair in GetPresentations(new HashSet<ValueType>(batch), typeId))
                    presentations[pair.Item1] = pair.Item2;
            return rawValues.Select(
                rawValue => new Item(rawValue, GetPresentation(rawValue))).ToList();
            // Values with no entry, empty ones included, take the "" passed to TryGetValue. Array
            // presentations are joined by "; ", unlike the ";" in GetKey.
            String GetPresentation(Object rawValue)
            {
                if (rawValue == null)
                    return "";
                if (!rawValue.GetType().IsArray)
                    return presentations.TryGetValue(GetValue(rawValue), "");
                var array = rawValue as Array;
                var strings = new List<String>(array.Length);
                foreach (Object item in array)
                    strings.Add(presentations.TryGetValue(GetValue(item), ""));
                return strings.Join("; ");
            }
        }
        #endregion

        /// <summary>
        /// Receives only non-empty values and returns (value, presentation) pairs for them.
        /// </summary>
        protected abstract IEnumerable<(ValueType, String)> GetPresentations(
            ISet<ValueType> values,
            Guid typeId);

        public abstract Boolean Ready { get; }
    }
}
