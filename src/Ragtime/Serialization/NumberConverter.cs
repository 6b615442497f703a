using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Ragtime.Serialization
{

    /// <summary>
    /// Конвертор для {u}Int{8,16,32,64}, Single, Double и Decimal в JSON и обратно.
    /// </summary>
    public class NumberConverter : ConverterBase
    {
        #region Private class fields

        /// <summary>
        /// Only exact primitive numeric types match; nullable forms are not in the set.
        /// </summary>
        static HashSet<Type> _ObjectTypes = new HashSet<Type>
        {
            typeof(Byte), typeof(SByte),
            typeof(Decimal), typeof(Double),
            typeof(Single),
            typeof(Int16), typeof(Int32), typeof(Int64),
            typeof(UInt16), typeof(UInt32), typeof(UInt64)
        };

        #endregion Private class fields

        #region ConverterBase

        /// <summary>
        /// Истина, если можно преобразовать между JSON и переданным типом
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return _ObjectTypes.Contains(objectType);
        }

        /// <summary>
        /// Чтение из строки JSON
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Json.NET hands numbers as Int64, Double or Decimal; ChangeType narrows them to the
            // declared type and throws when the value does not fit, for example 300 into Byte.
            var value = reader.Value;
            if (value == null)
                return Utils.Default(objectType);
            else
                return Convert.ChangeType(value, Utils.Unnullify(objectType));
        }

        /// <summary>
        /// Истина, если можно конвертировать в строку JSON
        /// </summary>
        public override Boolean CanWrite => false;

        /// <summary>
        /// Запись в строку JSON, в данном случае - throw new InvalidOperationException()
        /// </summary>
        public override void WriteJson(JsonWriter writer, Object _value, JsonSerializer serializer)
        {
            // Never reached, since CanWrite is false and Json.NET then writes numbers itself.
            throw new InvalidOperationException();
        }

        #endregion
    }
}
