/*
 * Defines the kinds of item for the AccReg area as an enum. It carries the same set of metadata
 * attributes, with its own location and item id.
 */
namespace Main_0007_Gallanex.Ragtime.AccReg
{
    [global::Ragtime.Metadata.MetadataAttribute("H4sIAAAAAAAACnWQz0rDQBCHX2XZkyLbtPnTVtgkiPbQgx6Cet/sTkKguwltIvWmPon4BIKIAQ95hcmT+Aome1AP9Th8/L7fzHx9djze6w25g+2uKE1IZ5MpJWBkqQqTh7SpM7akccRXptFkrUI6X/hZuvB8lrmpYr7wPCaCNGWumi9P3WkAEASUXAkNu0pICGki8rrQMDmTMoGcRnxk0boGfX1fAXfsyC9KGeELttgR/MBX7LDtH7Hlzghs+yXoFLbWHNIboyArDChKzkVV29VjSm7FphnocIJzIJSAhKKq/0TwGd/xbazqn/qHo5PjH8XssGK1r4bnwP8K9qtwrcIZHdE3yHCb72kBAAA=", false)]
    [global::Ragtime.Metadata.MetadataLocationAttribute("Ragtime", "Ragtime.AccReg.ItemType", "Ragtime.AccReg.ItemType", (string)null)]
    [global::Ragtime.Metadata.MetadataItemAttribute(typeof(ItemType), "674fb734-f2bd-4a33-a5bb-2d689205ee55", "")]
    public enum ItemType
    {
        /// <summary>
        /// Undefined comes first, so it is 0 and is the value of any unassigned ItemType. Receipt
        /// is 1 and Expence is 2, so inserting a member shifts both.
        /// </summary>
        Undefined,
        Receipt,
        Expence
    }
}
