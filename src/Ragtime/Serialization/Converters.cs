/*
 * Json.NET support for booleans: bool tokens are read directly, and strings are trimmed and
 * matched against "true" or "false" in any case, with null or empty read as false. Values are
 * written unchanged. ConverterBase adds a settings check that the contract resolver also applies,
 * and by default it accepts every setting.
 */
using System;
using Newtonsoft.Json;

namespace Ragtime.Serialization
{
	class BooleanConverter : ConverterBase
	{
		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(bool);
		}

		/// <summary>
		/// " TRUE " reads as true and "" reads as false. Any other text, such as "yes", goes to
		/// OperationError.Throw, and the null return after it is reached only if that call returns.
		/// </summary>
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader.Value != null && reader.Value.GetType() == typeof(bool))
				return (bool)reader.Value; // json string arrived with bool type in this case well

			var value = (string)reader.Value;
			if (value == null || value == string.Empty)
				return false;
			else
			{
				value = value.Trim().ToLower();
				if (value == "false")
					return false;
				else if (value == "true")
					return true;
				else
				{
					OperationError.Throw("9EA3A968", "Failed to convert value " + value + " to boolean.");
					return null;
				}
			}
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			writer.WriteValue(value);
		}
	}

	/// <summary>
	/// ContractResolver uses a converter only when both CanConvert overloads accept.
	/// </summary>
	public abstract class ConverterBase : JsonConverter
	{
		public virtual bool CanConvert(SerializerSettings settings)
			=> true;
	}
}
