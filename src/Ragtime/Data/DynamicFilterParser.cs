/*
 * Turns a JSON filter into the text of a DynamicPredicate over the row "@_", turning values into
 * predicate parameters typed from table metadata. A condition is ["field", op, value] or ["field",
 * value] (meaning ==); other arrays hold nested conditions joined by "and"/"or" words, with "and"
 * implied between adjacent arrays. Run is called once with the whole filter, and Predicate then
 * holds the result; every group is wrapped in parentheses.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Ragtime.Data
{
	using Metadata;
    using Dynamic;
    
    internal class DynamicFilterParser
	{
		/// <summary>
		/// Field paths may hold only word characters and dots, so only such names reach the
		/// predicate text.
		/// </summary>
		private static readonly Regex _FieldNameRegex = new Regex(@"^[\w.]+$");
		private static readonly Regex _OperatorRegex = new Regex(@"^(==|!=|<>|<=|>=|=|<|>)$");

		private JsonSerializer _Serializer;
		private ITableLike _Metadata;
		/// <summary>
		/// Accumulates text across the recursive calls of one Run.
		/// </summary>
		private DynamicPredicate _Predicate = new DynamicPredicate();
		
		public DynamicFilterParser(JsonSerializer serializer, ITableLike metadata)
		{
			_Serializer = serializer;
			_Metadata = metadata;
		}
		
		public void Run(JToken value)
        {
			// Null or undefined adds nothing and leaves the predicate empty.
			if (!value.Type.In(JTokenType.Undefined, JTokenType.Null))
				ParseArray(value);
        }
		
		private void ParseArray(JToken value)
        {
			OperationError.ThrowIf(value.Type != JTokenType.Array, "538AEF4FEAE7", "Bad filter");

			var array = value as JArray;

			_Predicate.Append("(");

			// Compared after parsing to detect an empty group such as [], which becomes "(true)".
			var startLength = _Predicate.Length;

			// A leading string marks a condition; any other first element makes this a group.
			if (array.Count > 0 && array[0].Type == JTokenType.String)
			{
				switch (array.Count)
				{
					case 3:
						ParseSimple(array[0], array[1], array[2]);
						break;
					case 2:
						ParseSimple(array[0], JToken.FromObject("=="), array[1]);
						break;
					default:
						throw new OperationError("3AB09EFA5DFF", "Bad filter");
				}
			}
			else
            {
				var data = new List<JToken>();
				foreach (var item in array.Children())
					data.Add(item);

				// Добавляем AND-связку
				for (int i = 0; i < data.Count - 1; ++i)
                {
					var item1 = data[i];
					var item2 = data[i + 1];
					if (item1.Type == JTokenType.Array && item2.Type == JTokenType.Array)
						data.Insert(i + 1, new JValue("and"));
                }

				foreach (var item in data)
                {
					if (item.Type == JTokenType.Array)
						ParseArray(item);
					else if (item.Type == JTokenType.String)
					{
						string s = null;
						// Joining words are matched without case; any other string throws.
						switch (((string)item).ToLower())
						{
							case "and":
							case "&&":
								s = "&&";
								break;
							case "or":
							case "||":
								s = "||";
                                break;
							default:
								OperationError.Throw("350345D52EC6", "Bad filter operator");
								break;
						}
						_Predicate.Append(" " + s + " ");
					}
					else
						OperationError.Throw("EF556A7B491D", "Bad filter");
				}
			}
			// Если не сформировалось выражение, значит выводим true
			if (startLength == _Predicate.Length)
				_Predicate.Append("true");
            _Predicate.Append(")");
		}

		private void ParseSimple(JToken fieldName, JToken op, JToken value)
        {
			// Both checks use the same error id. "in" is accepted in any case; the symbolic
			// operators must match exactly.
			OperationError.ThrowIf(fieldName.Type != JTokenType.String || op.Type != JTokenType.String, "FEC30D8DCE58", "Bad filter");
			OperationError.ThrowIf(!_FieldNameRegex.IsMatch((string)fieldName)
				|| (((string)op).ToLower() != "in" && !_OperatorRegex.IsMatch((string)op)), "FEC30D8DCE58", "Bad filter");

			Type type = null;
			// Without metadata, or for an unknown field, values are converted to object.
			if (_Metadata != null)
				type = _Metadata.Fields.TryGet((string)fieldName)?.ValueType.Type;
			if (type == null)
				type = typeof(object);

			switch (((string)op).ToLower())
            {
				case "in":
					ParseContains((string)fieldName, value, type);
					break;
				default:
					ParseBinary((string)fieldName, (string)op, value, type);
					break;
            }
		}

		private void ParseContains(string fieldName, JToken value, Type type)
        {
			// Values go into a List of the field type so Contains compares like with like.
			var listType = typeof(List<>).MakeGenericType(new[] { type });
			var list = (System.Collections.IList)System.Activator.CreateInstance(listType);

			JToken[] values;
			if (value is JArray)
				values = (value as JArray).Children().ToArray();
			else
				values = new[] { value };

			// Nulls are kept out of the list and become a separate equality test. Example:
			// ["s","in",[1,null]] gives "L.Contains(@_.s) || @_.s == null", where L is the
			// parameter for the list [1]. A scalar value is treated as a one-item list.
			bool bNeedNull = false;
			foreach (var item in values)
            {
				var v = item.ToObject(type, _Serializer);
				if (v == null)
					bNeedNull = true;
				else
					list.Add(v);
            }

			string nullAlternative = bNeedNull ? "|| @_." + fieldName + " == null" : "";
			_Predicate.Append(_Predicate.AddParameter(listType, list) + ".Contains(@_." + fieldName + ") " + nullAlternative);
        }

		private void ParseBinary(string fieldName, string op, JToken value, Type type)
        {
			// The predicate is C#: "=" and "<>" are written as "==" and "!=".
			op = op == "=" ? "==" : op == "<>" ? "!=" : op;
			// The value is converted to the field type with the supplied serializer, so a value
			// that cannot convert fails here.
			_Predicate.Append("@_." + fieldName + " " + op + " " + _Predicate.AddParameter(type, value.ToObject(type, _Serializer)));
        }

		public DynamicPredicate Predicate => _Predicate;
    }
}
