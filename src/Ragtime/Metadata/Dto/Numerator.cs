using System;
using System.CodeDom.Compiler;
using Ragtime.Metadata;

namespace Ragtime.Metadata.Dto
{
        	/// <summary>
	/// Нумератор
	/// </summary>
	[GeneratedCode("Ragtime", "0")]
	public class Numerator : Item
	{
		/// <summary>
		/// Идентификатор
		/// </summary>
		public Guid Id { get; set; }
	
		/// <summary>
		/// Начать с
		/// </summary>
		public int InitialValue { get; set; }
	
		/// <summary>
		/// Разрешено повторное использование
		/// </summary>
		public bool AllowReuse { get; set; }
	
		/// <summary>
		/// Разрешены нумераторы пользователя
		/// </summary>
		public bool AllowUserNums { get; set; }

        /// <summary>
        /// Следовать существующим номерам пользователя
        /// </summary>
        public bool ContinueUserNum { get; set; }

		/// <summary>
		/// Разрешены дубликаты
		/// </summary>
		public bool AllowDup { get; set; }
	
		/// <summary>
		/// Измерения
		/// </summary>
		public string Dimensions { get; set; }
	
		/// <summary>
		/// Формат
		/// </summary>
		public string Format { get; set; }
	}
}
