/*
 * Defines the two waybill kinds as an enum with explicit values, Buy as 0 and Sale as 1, which
 * WayBill stores in its Int16 Type column. The attributes attach an opaque metadata string and an
 * item identifier.
 */
using Ragtime.Metadata;
using System.Runtime.CompilerServices;

namespace Main_0004_Gallanex.Docs
{
    [MetadataAttribute("H4sIAAAAAAAACm2Qz07CQBDGX2WdMwuFFOXQLbGUJh7wIATPa1mxSbcl/WPsTQ++gNHIAQW96oEDB5QorzA8ia/gAirReJjJ5NvvNzM7H7O5UT2TPjkVUeyFAYNiXgMiAjfseEGXQZoc0wpUTaMepJIoZxAzOODdxJMi3xAJ7/CE576FWhgJIHsdBk65WN61bJvamlahuq071Ko7Jbqta3bFqjn1nbIOpBWGfiyS9s/wXAnIPpci7nFXMLBDN14LDA55Znm+38p6akTTPRGSbzgwjS1KCQ7xBkcqrgn28RYHqrxbRV/lwfL9Hq/wCR+U8IjPv/sQSk1DjSTNVEoeZQyUZ4pzgm84xlecqTxR9Tu+ACmsT9IQ8khEXytaaQakxnvJaikcLs5xurhU/gmQNvdTZVHH/Y9scl/9aoOOcLy4+IMWV2hhyZqfxWIDn7gBAAA=", false)]
    [MetadataLocationAttribute("MyFirstApplication.Main", "Docs.WayBillType", "Docs.WayBillType", null)]
    [MetadataItemAttribute(typeof(WayBillType), "f515abdd-d008-4d4f-bef2-640d8bcfe754", "")]
    public enum WayBillType
    {
        Buy = 0,
        Sale = 1,
    }
}
