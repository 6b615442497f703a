namespace Ragtime.Data.DbUpgrade
{
    /// <summary>
    /// Named by `using static` in the upgrade steps of the application's editions; none of them
    /// needs a table of it.
    /// </summary>
    public static class StdTables
    {
    }
}
