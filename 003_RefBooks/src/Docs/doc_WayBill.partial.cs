namespace Docs
{
    public partial class WayBill
    {
    }
}
