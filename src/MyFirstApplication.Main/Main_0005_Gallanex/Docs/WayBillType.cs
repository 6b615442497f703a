/*
 * Declares WayBillType for Main_0005_Gallanex with the same members, values and metadata item
 * identifier as the Main_0004_Gallanex enum, but with a different metadata string. Buy stays 0 and
 * Sale stays 1, matching stored Int16 values.
 */
using Ragtime.Metadata;
using System.Runtime.CompilerServices;

namespace Main_0005_Gallanex.Docs
{
    [MetadataAttribute("H4sIAAAAAAAACm2PPU7DQBCFr7KaGic2ssGF1xH22hJFKAiCerCXyJLXtvyDcAcF5wBxghQpAlHIFcYn4QosCQgJ0YxGb943eu9jvfUmdypnt7JusrLgYI1MYLJIyjQr5hy69sZwYeJ7UdEppp1Fw+Ec522m5GgqW0yxxYMfISxrCew05RA7lnMSCGEI03QNW9ixEUTxoXFkm8INwjg6dmxgZ6hkU2EiOYgyafYChyvsgyzPL/pKgu/pC5t1SmHdc6AXWtGW0YYW9EZrPZd6f6dXYON9yKlU17L+/hR0PbAQq3bXjZ6Ge1oNj9q/BHaJeactuu5/5AxzXeUXfabF8PAHtXbo+Iv1PwF5kuNtSgEAAA==", false)]
    [MetadataLocationAttribute("MyFirstApplication.Main", "Docs.WayBillType", "Docs.WayBillType", null)]
    [MetadataItemAttribute(typeof(WayBillType), "f515abdd-d008-4d4f-bef2-640d8bcfe754", "")]
    public enum WayBillType
    {
        Buy = 0,
        Sale = 1,
    }
}
