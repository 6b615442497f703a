/*
 * Edits a schema by string element id and returns the edited result as XML text.
 */
namespace Ragtime.BusinessAnalisys.Schema
{
    public interface IEditor
    {
        string
            GetXml
            ();

        void
            ChangeElementType
            (
                string id,
                ElementType value
            );

        void
            ChangeElementName
            (
                string id,
                string name
            );
    }
}
