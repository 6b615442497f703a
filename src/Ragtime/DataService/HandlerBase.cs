namespace Ragtime.DataService
{
    /// <summary>
    /// Base of the generated data service classes. They hold only static [Method] handlers, which
    /// Service.Initialize finds through the [Service] attribute of the class.
    /// </summary>
    public abstract class HandlerBase
    {
    }
}
