using System.CodeDom.Compiler;
using System.Collections.Generic;
using Ragtime.Metadata;
using ExtendedProperties = System.Collections.Generic.IReadOnlyDictionary<string, object>;
namespace Ragtime
{
	/// <summary>
	/// Уровни ошибок
	/// </summary>
	[GeneratedCode("Ragtime", "0")]
	[MetadataAttribute(@"H4sIAAAAAAAACnWRzU7CQBSFX2UyK11UigWBpIUAYuJCF+LPeoCBNKEtKa3RHagxmpi4daWJ+gBgQBvR8gp3nsRX8LZoLYldTDJ/57vn3Ps1m6ulE6NLjrnd1y1To+k1mRJuNq2WbnY06jptKU9LRbVmugbZbmlU3tjKKVUlL2UzuYqUUWppqSyXc1KhWqml5UwuW5AVSnaZwfs91uQa3WMdRzc4JQf6WpX1nLAMPIkB+PACU/gUN0QM8eDDWFwHF+CJWwIezMAj4Isr3I7hHTxaVANusWbbll3n6Fl3TtVUeKfWedMNzmRT77NGl6NVx3axbGphfocbDW6HxjS6a5n4ErlZwZpTIs6xyAjecH2Cv0rJIeu6+Fn+n7FvY7wYBB4x0kgMMYv3Ew5xESWdgNnkDbcTx9yLM0w+gsmSfD1Bvm22rbj6Dvt5gU0bwAeauQxaGTGUBMYRs02cdhzzgIApTLAl83D3inbCycA0wmUScOF4lhP9jvAvTzZBvMUc1o2Ln1GKXUWxH4k3FuJUoC5+AxHjYd7EAgAA", true)]
	[MetadataLocation("Ragtime", "Ragtime.ErrorSeverity", "Ragtime.ErrorSeverity", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime\Src\Types\ErrorSeverity.metadata")]
	[MetadataItem(typeof(ErrorSeverity), "06f73c38-547b-43e1-a0a7-9cbe10475903", "")]
	public enum ErrorSeverity
	{
		/// <summary>
		/// Номер не определен
		/// </summary>
		None = 0,
		/// <summary>
		/// Излишне подробная информация о работе системы
		/// </summary>
		Trace = 10,
		/// <summary>
		/// Отладочная информация
		/// </summary>
		Debug = 20,
		/// <summary>
		/// Обычное информационное сообщение
		/// </summary>
		Info = 30,
		/// <summary>
		/// Предупреждение
		/// </summary>
		Warning = 40,
		/// <summary>
		/// Ошибка
		/// </summary>
		Error = 50,
		/// <summary>
		/// Критическая ошибка.
		/// </summary>
		Fatal = 60
	}
}
