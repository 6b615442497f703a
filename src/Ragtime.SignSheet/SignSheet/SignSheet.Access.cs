/*
 * Supplies the sheet's guard and its permitted-record queries. PermittedRecords adds no filter of
 * its own and simply returns Records, so hidden sheets are left out and killed ones are kept only
 * when withKilled is true.
 */
using System.Linq;
using Ragtime.RefObject;
using Ragtime.Security;

namespace Ragtime.SignSheet
{
    public partial class SignSheet: IAny
    {
        public static UnsecuredGuard Guard => new UnsecuredGuard();
        IGuard IRefObject.Guard => Guard;
        public static global::System.Linq.IQueryable<SignSheet> PermittedRecords(bool withKilled) => Records(withKilled);
        public static global::System.Linq.IQueryable<SignSheet> PermittedRecords() => PermittedRecords(false);
    }
}
