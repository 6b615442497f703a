namespace Ragtime.BusinessAnalisys.Securty
{
    /// <summary>
    /// Guarded-entity interface of GuardBase: the guard decides by the document kind it was made
    /// for, not by properties of the document, so the interface has no members.
    /// </summary>
    public interface IGuardedObject
    {
    }
}
