/*
 * Repeats the five states with the same values: Draft 0, MatChecked 10, PriceChecked 15, Signed 20
 * and Executed 30.
 */
namespace Main_0006_Gallanex.Docs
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
