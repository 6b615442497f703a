/*
 * Declares one setter that attaches a Ragtime.Dev.CodeInfo.FieldUi value to an implementer.
 */
using Ragtime.Dev.CodeInfo;

namespace Ragtime.Metadata.Dev
{
    public interface IFieldUiDev
    {
        void SetCodeInfo(Ragtime.Dev.CodeInfo.FieldUi value);
    }
}
