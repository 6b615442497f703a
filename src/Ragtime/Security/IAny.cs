namespace Ragtime.Security
{
    /// <summary>
    /// Guarded-entity interface of guards that look at no property of the object: it has no
    /// members, so every object gets the same label data and the permission depends on the
    /// principal and the action alone.
    /// </summary>
    public interface IAny
    {
    }
}
