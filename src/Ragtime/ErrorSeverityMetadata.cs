using System;
using System.CodeDom.Compiler;

namespace Ragtime
{
	/// <summary>
	/// Метаданные перечисления <see cref="ErrorSeverity"/>
	/// </summary>
	[GeneratedCode("Ragtime", "0")]
	public static class ErrorSeverityMetadata
	{
		/// <summary>
		/// Зачитывает метаданные перечисления
		/// </summary>
		public static Ragtime.Metadata.Enum Get() =>
			// This id must match the one in the MetadataItem attribute on ErrorSeverity.
			Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.Enum>(new Guid("06f73c38-547b-43e1-a0a7-9cbe10475903"), true);

		/// <summary>
		/// Получает перечисление по значению
		/// </summary>
		public static Ragtime.Metadata.EnumMember GetMember(int value) => Get().Members.Get(value);

		/// <summary>
		/// Получает перечисление по значению
		/// </summary>
		public static Ragtime.Metadata.EnumMember GetMember(ErrorSeverity value) => Get().Members.Get((int)value);
	}
}
