using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;

using Ragtime.Config;
using Ragtime.Security;
using Ragtime.ViewModel;
using LinqToDB;
using LinqToDB.Mapping;
using Ragtime.Data;
using Ragtime.Doc;
using Ragtime.Metadata;

namespace Ragtime.Config
{
	// Common interface for configuration objects
	public interface IConfig
	{
		void Merge(object from);
		void Diff(object from);
		void Complete();
		void Validate();
		IRuleSet GetRuleSet();
	}

	/// <summary>
	/// Реквизиты параметров, требующие контроля доступа
	/// </summary>
	public interface IGuardedConfig
	{
		Guid TypeId { get; set; }
		Guid UserRef { get; set; }
	}
}

namespace Ragtime.Config
{
	[GeneratedCode("Ragtime", "0")]
	[Metadata.Metadata("H4sIAAAAAAAACm3PvU7DMBAA4FexvKchKQJXclyh/CAGGECwu6kbRUriKD+IkXau1IEdXqFUIFoiyiucn4RXwLEYOjDZp7v77u6n+6bjhzxD96KqU1l42BkcYSSKWE7TIvFw28wsgseMhkWbo4upLiB+RIZnvuWGUWAdk+DEIq57apHQdQJnNAzIKMLoiueiLnksPHzNkybNxcCXxSxNMKN9jt3EshTUNn8ayJjBM7xCB2s1Vwu1RPAG77DrA9jAVq0QfP3lHmEPO/iELbX7PrPZpcgnojJTPXyeyQnPMPJ52Zib4EnDe82voVNLA60wuuNZq6v1ufY/yG0tqkPiRQN984d+NxpY6PV0rOZ6k0POMZzde+wXno0ZEV4BAAA=", true), Metadata.MetadataItem(typeof(Scope), "18cf83ac-2efd-48d6-8227-8e21d193d89f", ""), Metadata.MetadataLocation("Ragtime", "Ragtime.Config.Scope", "Ragtime.Config.Scope", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime\Src\Config\Scope.metadata")]
	public enum Scope
	{
		Global,
		User
	}
}
