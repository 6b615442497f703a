/*
 * Orders waybill states by explicit values, from Draft at 0 to Executed at 30.
 */
namespace Main_0005_Gallanex.Docs
{
    public enum WayBillState
    {
        Draft = 0,
        MatChecked = 10,
        PriceChecked = 15,
        Signed = 20,
        Executed = 30,
    }
}
