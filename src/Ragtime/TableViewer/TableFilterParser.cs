/*
 * Converts a grid filter model, given as a JSON object keyed by field name, into condition strings
 * added to Result. Parse dispatches on each model's "filterType" to a parser for that kind. Each
 * parser reads the operator from "type" and adds one or two conditions, in which @_ stands for the
 * record and @0 for the argument passed with them. Field types come from the table metadata, and
 * JSON values are converted with the shared serializer. Result is not created by this class and
 * must be assigned before Parse is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ragtime.Dev;
using Ragtime.Metadata;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ragtime.TableViewer
{
    internal class TableFilterParser
    {
        private JsonSerializer _Serializer;
        private ITableLike _Metadata;

        public TableFilter Result;

        public TableFilterParser(JsonSerializer serializer, ITableLike metadata)
        {
            _Serializer = serializer;
            _Metadata = metadata;
        }

        public void Parse(JObject value)
        {
            // Each property name is the field name, and its value is the filter model for that
            // field.
            foreach (var x in value.Properties())
            {
                var name = x.Name;
                var model = x.Value;
                // Models with an unlisted filterType add no condition.
                switch ((String)model["filterType"])
                {
                    case "number": this.ParseNumberFilter(name, model as JObject); break;
                    case "text": this.ParseTextFilter(name, model as JObject); break;
                    case "date": this.ParseDateFilter(name, model as JObject); break;
                    case "time": this.ParseTimeFilter(name, model as JObject); break;
                    case "enum": this.ParseEnumFilter(name, model as JObject); break;
                    case "set": this.ParseSetFilter(name, model as JObject); break;
                    case "ref": this.ParseRefFilter(name, model as JObject); break;
                    case "boolean": this.ParseBooleanFilter(name, model as JObject); break;
                }
            }
        }

        /// <summary>
        /// The value in "filter" is converted to the field's own type before comparison; an unknown
        /// operator adds nothing.
        /// </summary>
        private void ParseNumberFilter(String fieldName, JObject value)
        {
            var type = _Metadata.Fields.Get(fieldName).ValueType.Type;
            var filter = this.ToObject(value["filter"], fieldName);
            switch ((String)value["type"])
            {
                case "equals":
                    this.Result.Add("@_." + fieldName + " == @0", type, filter);
                    break;

                case "notEqual":
                    this.Result.Add("@_." + fieldName + " != @0", type, filter);
                    break;

                case "lessThan":
                    this.Result.Add("@_." + fieldName + " < @0", type, filter);
                    break;

                case "lessThanOrEqual":
                    this.Result.Add("@_." + fieldName + " <= @0", type, filter);
                    break;

                case "greaterThan":
                    this.Result.Add("@_." + fieldName + " > @0", type, filter);
                    break;

                case "greaterThanOrEqual":
                    this.Result.Add("@_." + fieldName + " >= @0", type, filter);
                    break;

                // A range becomes two conditions: a lower bound from "filter" and an upper bound
                // from "filterTo", both inclusive.
                case "inRange":
                    this.Result.Add("@_." + fieldName + " >= @0", type, filter);
                    this.Result.Add("@_." + fieldName + " <= @0", type, this.ToObject(value["filterTo"], fieldName));
                    break;
            }
        }

        private void ParseTextFilter(String fieldName, JObject value)
        {
            var type = _Metadata.Fields.Get(fieldName).ValueType.Type;
            var filter = (String)value["filter"];

            switch ((String)value["type"])
            {
                case "contains": this.Result.Add("@_." + fieldName + ".Contains(@0)", type, filter); break;
                case "notContains": this.Result.Add("!@_." + fieldName + ".Contains(@0)", type, filter); break;
                // An empty or null filter text matches blank or null values rather than comparing
                // against an empty string.
                case "equals": this.Result.Add(filter.IsNullOrEmpty() ? "@_." + fieldName + ".Trim() == \"\" || @_." + fieldName + " == null" : "@_." + fieldName + " == @0", type, filter); break;
                case "notEqual": this.Result.Add(filter.IsNullOrEmpty() ? "@_." + fieldName + ".Trim() != \"\" && @_." + fieldName + " != null" : "@_." + fieldName + " != @0", type, filter); break;
                case "startsWith": this.Result.Add("@_." + fieldName + ".StartsWith(@0)", type, filter); break;
                case "endsWith": this.Result.Add("@_." + fieldName + ".EndsWith(@0)", type, filter); break;
            }
        }
        
        /// <summary>
        /// The record side is truncated to the day, so values with a time of day compare as their
        /// date. Only equals truncates the argument too; the other operators compare against the
        /// converted "dateFrom" value.
        /// </summary>
        private void ParseDateFilter(String fieldName, JObject value)
        {
            var type = _Metadata.Fields.Get(fieldName).ValueType.Type;
            var filter = ToDate(value["dateFrom"], type);
            var left = "Ragtime.Data.Sql.TruncateToDay(@_." + fieldName + ")";
            switch ((String)value["type"])
            {
                case "equals": this.Result.Add(left + " == Ragtime.Data.Sql.TruncateToDay(@0)", type, filter); break;
                case "greaterThan": this.Result.Add(left + " > @0", type, filter); break;
                case "lessThan": this.Result.Add(left + " < @0", type, filter); break;
                case "notEqual": this.Result.Add(left + " != @0", type, filter); break;
                case "inRange":
                    this.Result.Add(left + " >= @0", type, filter);
                    this.Result.Add(left + " <= @0", type, ToDate(value["dateTo"], type));
                    break;
            }
        }

        private void ParseTimeFilter(String fieldName, JObject value)
        {
            var type = _Metadata.Fields.Get(fieldName).ValueType.Type;
            var filter = this.ToObject(value["filter"], fieldName);

            switch ((String)value["type"])
            {
                case "equals": this.Result.Add("@_." + fieldName + " == @0", type, filter); break;
                case "notEqual": this.Result.Add("@_." + fieldName + " != @0", type, filter); break;
                case "lessThan": this.Result.Add("@_." + fieldName + " < @0", type, filter); break;
                case "lessThanOrEqual": this.Result.Add("@_." + fieldName + " <= @0", type, filter); break;
                case "greaterThan": this.Result.Add("@_." + fieldName + " > @0", type, filter); break;
                case "greaterThanOrEqual": this.Result.Add("@_." + fieldName + " >= @0", type, filter); break;
                case "inRange":
                    this.Result.Add("@_." + fieldName + " >= @0", type, filter);
                    this.Result.Add("@_." + fieldName + " <= @0", type, this.ToObject(value["filterTo"], fieldName));
                    break;
            }
        }

        private void ParseEnumFilter(String fieldName, JObject model)
        {
            var type = _Metadata.Fields.Get(fieldName).ValueType.Type;
            var listType = typeof(List<>).MakeGenericType(type);
            var list = (IList)System.Activator.CreateInstance(listType);
            bool hasNull = false;
            var values = (JArray)model["values"];

            if (values != null)
            {
                foreach (var x in values.Children().Select((JToken a) => a.ToObject(type, _Serializer)))
                {
                    if (x == null) hasNull = true;
                    else
                    {
                        list.Add(x);
                        var defaultValue = Ragtime.Utils.Default(x.GetType());
                        if (defaultValue != null && defaultValue.Equals(x)) hasNull = true;
                    }
                }

                String expression = "";

                if (list.Count > 0)
                    expression += "@0.Contains(@_." + fieldName + ")";

                if (hasNull)
                    expression += (expression.Length > 0 ? " || " : "") + "@_." + fieldName + " == null";

                if (expression.Length > 0)
                    this.Result.Add(expression, listType, list);
            }
        }
        
        /// <summary>
        /// Unlike the enum filter, a present values array always adds a condition. An empty array
        /// therefore matches no row, and only real null entries enable the null alternative.
        /// </summary>
        private void ParseSetFilter(String fieldName, JObject model)
        {
            var type = _Metadata.Fields.Get(fieldName).ValueType.Type;
            var listType = typeof(List<>).MakeGenericType(type);
            var list = (IList)System.Activator.CreateInstance(listType);
            bool hasNull = false;
            var values = (JArray)model["values"];

            if (values != null)
            {
                foreach (var x in values.Children().Select((JToken a) => a.ToObject(type, _Serializer)))
                    if (x == null) hasNull = true;
                    else list.Add(x);

                var expression = "@0.Contains(@_." + fieldName + ") " + (hasNull ? "|| @_." + fieldName + " == null" : "");
                this.Result.Add(expression, listType, list);
            }
        }

        /// <summary>
        /// Null entries are skipped. Selecting both true and false adds nothing, selecting neither
        /// adds the always-false "1 == 0", and a single choice compares the field with that
        /// literal.
        /// </summary>
        private void ParseBooleanFilter(String fieldName, JObject model)
        {
            // The field name is replaced with the name held in the metadata before it is placed in
            // the expression.
            fieldName = _Metadata.Fields.Get(fieldName).Name;
            bool hasTrue = false, hasFalse = false;

            var values = (JArray)model["values"];
            if (values != null)
            {
                foreach (var x in values.Children())
                    if (x.Type == JTokenType.Null) continue;
                    else if ((Boolean)x) hasTrue = true;
                    else hasFalse = true;

                if (hasTrue & hasFalse) return;

                if (!hasTrue && !hasFalse) this.Result.Add("1 == 0", null, null);
                else if (hasTrue) this.Result.Add("@_." + fieldName + " == true", null, null);
                else if (hasFalse) this.Result.Add("@_." + fieldName + " == false", null, null);
            }
        }
        
        /// <summary>
        /// Each entry is parsed with Guid.Parse, so a malformed string throws. A null entry is
        /// stored as Guid.Empty and also adds a "Ref == null" alternative. The condition compares
        /// the field's Ref member with the list.
        /// </summary>
        private void ParseRefFilter(String fieldName, JObject model)
        {
            fieldName = _Metadata.Fields.Get(fieldName).Name;
            var values = (JArray)model["values"];
            var value = new List<Guid>();
            bool hasNulls = false;
            if (values != null)
            {
                foreach (var x in values.Children().Select((JToken a) => (String)a))
                    if (x == null)
                    {
                        value.Add(Guid.Empty);
                        hasNulls = true;
                    }
                    else value.Add(Guid.Parse(x));

                if (value.Count > 0)
                {
                    var expression = "@0.Contains(@_." + fieldName + ".Ref) " + (hasNulls ? "|| @_." + fieldName + ".Ref == null" : "");
                    this.Result.Add(expression, null, value);
                }
            }
        }

        /// <summary>
        /// Converts a JSON token to the metadata type of the named field using the shared
        /// serializer.
        /// </summary>
        private Object ToObject(JToken value, String fieldName) => value.ToObject(_Metadata.Fields.Get(fieldName).ValueType.Type, _Serializer);

        /// <summary>
        /// Splits the text on '-', ' ' and ':' and reads the parts in order as year, month, day,
        /// hour, minute and second, each through Utils.AsInt with 0 as its fallback argument.
        /// Missing parts default to month 1, day 1 and zero time. A year of 0 returns the minimum
        /// value of the target type.
        /// </summary>
        public static Object ToDate(JToken value, System.Type type)
        {
            var parts = ((String)value).Split('-', ' ', ':').Select((String a) => Ragtime.Utils.AsInt(a, 0)).ToArray();

            var year = 0;
            var month = 1;
            var day = 1;
            var hour = 0;
            var minute = 0;
            var second = 0;

            if (parts.Length > 0) year = parts[0];
            if (parts.Length > 1) month = parts[1];
            if (parts.Length > 2) day = parts[2];
            if (parts.Length > 3) hour = parts[3];
            if (parts.Length > 4) minute = parts[4];
            if (parts.Length > 5) second = parts[5];

            // Nullable field types are reduced to their underlying type, so a DateTimeOffset?
            // field still yields a DateTimeOffset.
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (year == 0)
            {
                if (type == typeof(DateTimeOffset)) return DateTimeOffset.MinValue;
                else return DateTime.MinValue;
            }
            else
            {
                // DateTimeOffset values take the current data context's offset, or zero when there
                // is no context; DateTime values are built from year, month and day only.
                if (type == typeof(DateTimeOffset)) return new DateTimeOffset(year, month, day, hour, minute, second, DataService.Context.Current?.Offset ?? TimeSpan.Zero);
                else return new DateTime(year, month, day);
            }
        }
    }
}
