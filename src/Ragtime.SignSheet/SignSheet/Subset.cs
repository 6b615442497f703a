using System.CodeDom.Compiler;
using Ragtime;
using Ragtime.Security;
using Ragtime.Metadata;

namespace Ragtime.SignSheet
{
	/// <summary>
	/// Подмножества данных в списках документов
	/// </summary>
	[GeneratedCode("Ragtime", "0")]
	[MetadataAttribute(@"H4sIAAAAAAAACm2PPU7DQBBGr7Ka3jabOMSF7cg4jkQRhLCg3ySLWcneWP5B0BEo6KnhDIQCYUAkV5g9CVfAdkFSuJuR5r1vvt/vrT26SWJyzbNcLKUDVD8AwuV8uRAycqAsLjULRq4dyDIhxwsHhp7Vp9ahpw28samZR0NTsyZ0ogWUWgO/7/f8YAzkhCU8T9mcO3DGokIkXA9FJMMrzgsg50L3WVq0gfiCa3zDjboj+FGPW6zUCt/xE1y7sbhhOct5YRvt0v4x5cmMZ22GA14cA9nZnhp431QBuWBxWV/WxYwOwfR2n3/GDVbdPO3mT1lWiFykTNbNdqJXoh7UI67VSt3jD1b49S/qtSKjMbl/Tz4xloIBAAA=", true)]
	[MetadataLocationAttribute(@"Ragtime.SignSheet", @"Ragtime.SignSheet.Subset", @"Ragtime.SignSheet.Subset", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime.SignSheet\Src\Subset.metadata")]
	[MetadataItemAttribute(typeof(Subset), "7a83186a-5ad4-4b74-8f1f-e1185c3c2ced", "")]
	public enum Subset
	{
		/// <summary>
		/// Все
		/// </summary>
		All = 0,
		
		/// <summary>
		/// Мне на согласование
		/// </summary>
		My = 1,
		
		/// <summary>
		/// Я участвовал
		/// </summary>
		Partisipant = 2,
	}
}
