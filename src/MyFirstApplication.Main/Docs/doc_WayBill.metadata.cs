using System;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;
using System.Data.Common;
using System.Data.SqlClient;

using Ragtime;
using Ragtime.Dev;
using Ragtime.Metadata;

using LinqToDB;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Docs
{
	[MetadataLocation("MyFirstApplication.Main", @"Docs.WayBill", @"Docs.WayBill",@"C:\Work\MyFirstApplication\MyFirstApplication.Main\Src\Documents\doc_WayBill.metadata")]
	[Metadata(typeof(WayBill), "StateModel.StateEnum", false)]
	[MetadataItem(typeof(WayBill), "f6072d03-b86b-2fdf-c51c-358ab96b6826", "StateModel.StateEnum")]
	public enum WayBillState
	{
		Draft = 0,
		MatChecked = 10,
		PriceChecked = 15,
		Signed = 20,
		Executed = 30,
	}

	[MetadataLocation("MyFirstApplication.Main", @"Docs.WayBill", @"Docs.WayBill",@"C:\Work\MyFirstApplication\MyFirstApplication.Main\Src\Documents\doc_WayBill.metadata")]
	[Metadata(typeof(WayBill), "StateModel.TransitionEnum", false)]
	[MetadataItem(typeof(WayBill), "51d44559-bcbb-e180-9655-84de771377a4", "StateModel.TransitionEnum")]
	public enum WayBillTransition
	{
		CheckMat = 0,
		CheckPrice = 1,
		Sign = 2,
		Execute = 3,
		Unexecute = 4,
		MatCheckedToDraft = 5,
		PriceCheckedToDraft = 6,
		SignedToDraft = 7,
		PriceCheckedToMatChecked = 8,
		SignedToMatChecked = 9,
		SignedToPriceChecked = 10,
	}
}


// Auto generated enum class, metadata cataloque id = f515abdd-d008-4d4f-bef2-640d8bcfe754
namespace Docs
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Ragtime", "0")]
	public static class WayBillTypeMetadata
	{
		static public Ragtime.Metadata.Enum Get() => Ragtime.Metadata.Cataloque.GetItem<Ragtime.Metadata.Enum>(Guid.Parse("f515abdd-d008-4d4f-bef2-640d8bcfe754"), true);

		static public Ragtime.Metadata.EnumMember GetMember(System.Int32 value) => Get().Members.Get(value);
		static public Ragtime.Metadata.EnumMember GetMember(Docs.WayBillType value) => Get().Members.Get((System.Int32)value);
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("Ragtime", "0")]
	[MetadataLocation("MyFirstApplication.Main", @"Docs.WayBillType", @"Docs.WayBillType",@"C:\Work\MyFirstApplication\MyFirstApplication.Main\Src\Documents\enum_WayBillType.metadata")]
	[Ragtime.Metadata.MetadataItem(typeof(Docs.WayBillType), "f515abdd-d008-4d4f-bef2-640d8bcfe754", "")]
	[Ragtime.Metadata.MetadataAttribute("H4sIAAAAAAAACm2PPU7DQBCFr7KaGic2ssGF1xH22hJFKAiCerCXyJLXtvyDcAcF5wBxghQpAlHIFcYn4QosCQgJ0YxGb943eu9jvfUmdypnt7JusrLgYI1MYLJIyjQr5hy69sZwYeJ7UdEppp1Fw+Ec522m5GgqW0yxxYMfISxrCew05RA7lnMSCGEI03QNW9ixEUTxoXFkm8INwjg6dmxgZ6hkU2EiOYgyafYChyvsgyzPL/pKgu/pC5t1SmHdc6AXWtGW0YYW9EZrPZd6f6dXYON9yKlU17L+/hR0PbAQq3bXjZ6Ge1oNj9q/BHaJeactuu5/5AxzXeUXfabF8PAHtXbo+Iv1PwF5kuNtSgEAAA==", true)]
	public enum WayBillType
	{
		Buy = 0,
		Sale = 1
	}
}
