/*
 * The guard applies no restriction, so PermittedRecords equals Records: non-killed rows unless
 * asked, and never hidden rows.
 */
using System.Linq;
using LinqToDB;
using Ragtime.RefObject;
using Ragtime.Security;
using Ragtime.Metadata;

namespace Ragtime.BusinessAnalisys
{
  partial class Flow : IAny
  {
    public static UnsecuredGuard Guard => new UnsecuredGuard();
    IGuard IRefObject.Guard => Guard;

    public static IQueryable<Flow> PermittedRecords(bool withKilled) => Records(withKilled);
    public static IQueryable<Flow> PermittedRecords() => PermittedRecords(false);

    /// <summary>
    /// Always false; assignments are ignored.
    /// </summary>
    bool IRefObject.IsFolder { get => false; set {} }
  }
}
