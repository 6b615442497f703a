using System.CodeDom.Compiler;
using System.Collections.Generic;
using Ragtime.Metadata;
using ExtendedProperties = System.Collections.Generic.IReadOnlyDictionary<string, object>;
namespace Ragtime
{
	/// <summary>
	/// Месяцы года
	/// </summary>
	[GeneratedCode("Ragtime", "0")]
	[MetadataAttribute(@"H4sIAAAAAAAACnWTTUsCQRzGv8owd983U9hVFnWhQIMk7+M66cK+yDojeVODTlEdOnSwIOieGR5SzK8w80n6Co0r6Lru3mYYfs/z/F/mb7mWizeWCfrY7RmOrcBUPAkBtnWnZdhtBVJyHcvBYkGu2NQCZy0F5tOSqqXyyVguW8rEpHJFFSdNiklaOq2q4q1U0SCoIQv3ukjHCrxEbWJYGIK63sEWauycILgy4iXUJd6VTdicj/gjv4MFeYMXqo5NOnLCO8t1rFPXIANQNnqoaWKRhLhUqCa22arYamLX81XgObIpcgcQ7NU/2YrN2JQP+T0EDWRS7CUIozXcdIP4B5uzGR+yKVv6BNLhAlXk8lHHj0885/EOzISDatc1TD/3xNbCdH5gKkWZDgKO7GfHnET0idrYD73wB7byWWWjMHMQxPwJTyOqo23aI4flzdg3vxVj37cmFw7XcZd4dz//Llqz4mP+yL4OBpsP17jQiRNQeGOLED4l/kCYQM3pH2V4Zb/HfMRmlbF+xD+LGhZiWAGF7WolNhKFf7XBhSemAwAA", true)]
	[MetadataLocation("Ragtime", "Ragtime.Month", "Ragtime.Month", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime\Src\Types\Month.metadata")]
	[MetadataItem(typeof(Month), "924af190-86c3-4dea-86f4-4f22aa4afcef", "")]
	public enum Month
	{
		/// <summary>
		/// Январь
		/// </summary>
		January = 1,
		/// <summary>
		/// Февраль
		/// </summary>
		February = 2,
		/// <summary>
		/// Март
		/// </summary>
		Marсh = 3,
		/// <summary>
		/// Апрель
		/// </summary>
		April = 4,
		/// <summary>
		/// Май
		/// </summary>
		May = 5,
		/// <summary>
		/// Июнь
		/// </summary>
		June = 6,
		/// <summary>
		/// Июль
		/// </summary>
		July = 7,
		/// <summary>
		/// Август
		/// </summary>
		August = 8,
		/// <summary>
		/// Сентябрь
		/// </summary>
		September = 9,
		/// <summary>
		/// Октябрь
		/// </summary>
		October = 10,
		/// <summary>
		/// Ноябрь
		/// </summary>
		November = 11,
		/// <summary>
		/// Декабрь
		/// </summary>
		December = 12
	}
}
