/*
 * Declares one setter that attaches a Ragtime.Dev.CodeInfo.Field value to an implementer.
 */
using Ragtime.Dev.CodeInfo;

namespace Ragtime.Metadata.Dev
{
    public interface IFieldDev
    {
        void SetCodeInfo(Ragtime.Dev.CodeInfo.Field value);
    }
}
