using System.CodeDom.Compiler;
using Ragtime;
using Ragtime.Security;
using Ragtime.Metadata;

namespace Ragtime.SignSheet
{
	/// <summary>
	/// Статус строки в листе согласования
	/// </summary>
	[GeneratedCode("Ragtime", "0")]
	[MetadataAttribute(@"H4sIAAAAAAAACo2RzUrDQBDHX2XZk4JpmxixgaRS2goe9GDV+5qONZKP0mz8uGkPehF78az4BkWNFovtK8w+ia/gNIVooYKHXZiZnd/8/7Nfo4m9cR747BS6sReFDtcLJc4gdKOWF7Ydnsgjrcw3KnYjTAK21XK4uao3qmajppVNo6GZlrWuWYZhacZmXbcMfb1urBFhRwQQd4QLDt8VbekFUGh67bB5DCA524siPwZ5kA9dMThruscQiJ8cZ/teoSY6MgvxCcfqSvXo7uMnDjFlWXCDHzhkOFGXFFxjSm+ucMAr9lRBJZsphUxiu5gl7Ca4SdeTF6zuxeLQB3IkuwlwVpx53IbgELqZfofvRCFVcg1LNDhVvWXODoSfUL20uK16Jjxy+aP9Ad9I8SsOZsrzfv2PfteFzhzgEcc4okMYcp3iSN0SaqD6jHyn+D4tqzvyP1T9nE47XUTfhRNw5+WpHmGG1D74P311Mb0OPrSFhNbvAfdTKJ0XItA/4XO2iXHOMjNWcQqrfANhie1HkwIAAA==", true)]
	[MetadataLocationAttribute(@"Ragtime.SignSheet", @"Ragtime.SignSheet.SignStatus", @"Ragtime.SignSheet.SignStatus", @"C:\Work\Ragtime\Ragtime.PG\Main\Ragtime.SignSheet\Src\SignStatus.metadata")]
	[MetadataItemAttribute(typeof(SignStatus), "431ea4ec-842e-4997-9229-2fd19217d250", "")]
	public enum SignStatus
	{
		/// <summary>
		/// Нет подписи
		/// </summary>
		None = 0,
		
		/// <summary>
		/// Ожидание
		/// </summary>
		Await = 1,
		
		/// <summary>
		/// Принято
		/// </summary>
		Accept = 2,
		
		/// <summary>
		/// Отменено
		/// </summary>
		Reject = 3,
		
		/// <summary>
		/// Передано другому
		/// </summary>
		Delegated = 4,
	}
}
