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
	[MetadataAttribute(@"H4sIAAAAAAAACnWSTUsCQRzGv8owd983U9hVFnWhQIMk7+M66cK+yDojeTODTpEdOnSwIOieGR5SzK8w80n6Co0r6Lru3ubP8Hue5//yt1zLxRvLBH3s9gzHVmAqnoQA27rTMuy2Aim5juVgsSBXbGqBs5YC82lJ1VL5ZCyXLWViUrmiipcmxSQtnVZV8VeqaBDUkIV7XaRjBV6iNjEsDEFd72ALNXZOEFwZ8RLqEq9kEzbnt3zM72FB3uCFqmOTjpzw3nId69Q1yACUjR5qmlgkIS4Vqolttiq2mtj1fBV4jmyK3AEEe/VPtmIzNuVD/gBBA5kUewnCaA033SD+weZsxodsypY+gXS4QBW5esdPTzzj0Y7LhHNq1zVMP/fE1sJzfuApRXkOAo7sZ8ecRIyJ2tgPvfBHtvJZZaMwcxDE/AlPI7qjbdojh+3N2De/E1vfjyYXDtdxl3i1n38Xo1nxER+zr4O95sM1LnTiBBTe2CKETyXDBWpO/yjDK/s95iMOq4z1I/5Z9LAQywoobC8rsZEo/APUaAvApQMAAA==", true)]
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
		March = 3,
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
