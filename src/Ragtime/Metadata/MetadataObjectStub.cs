using System;

namespace Ragtime.Metadata
{
	/// <summary>
	/// Заголовок объекта метаданных, прочитанный без полного разбора (см. Factory.ParseStub):
	/// идентичность, имена, группа, файл, краткая документация и заголовок.
	/// </summary>
	public class MetadataObjectStub : IMetadataObjectBase
	{
		public Guid Id { get; set; }

		public string Namespace { get; set; }

		public string Class { get; set; }

		public string Name { get; set; }

		public string Group { get; set; }

		public string FileName { get; set; }

		/// <summary>
		/// Имя корневого элемента XML, например "RefObject".
		/// </summary>
		public string MetadataTypeName { get; set; }

		/// <summary>
		/// Namespace "A", Class "B", Name "C" give "A.B.C"; with no Class, "A.C".
		/// </summary>
		public string FullName => Namespace + (string.IsNullOrEmpty(Class) ? "" : "." + Class) + "." + Name;

		/// <summary>
		/// Namespace "A", Class "B", Name "C" give "A.B+C" (a type nested in class B); with no
		/// Class, "A.C".
		/// </summary>
		public string EntityTypeName => Namespace + (string.IsNullOrEmpty(Class) ? "." : "." + Class + "+") + Name;

		public StubDocumentation Doc { get; } = new StubDocumentation();

		public StubUi Ui { get; } = new StubUi();

		IDocumentationBase IMetadataObjectBase.Doc => Doc;

		IMetadataUiBase IMetadataObjectBase.Ui => Ui;

		public class StubDocumentation : IDocumentationBase
		{
			public string Summary { get; set; }

			public string Remarks { get; set; }
		}

		public class StubUi : IMetadataUiBase
		{
			public string Caption { get; set; }
		}
	}
}
