namespace Docs
{
	/// <summary>Guarded-entity interface of Docs_Guard: the guard decides by the document kind it was made for, not by properties of the document, so the interface has no members</summary>
	public interface IDocsGuardKeys
	{
	}
}
