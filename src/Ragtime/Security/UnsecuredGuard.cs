/*
 * Allows every action: IsUnsecured makes the base class return success before any label lookup or
 * stored decision.
 */
using System;

namespace Ragtime.Security
{
    public class UnsecuredGuard : Guard<IAny>
    {
        public override Guid Id => ID;
        static Guid ID = new Guid("DC6F798F-B4EC-4CD6-8A48-0B80906B0F40");

        protected override bool CalculatePermission(Principal principal, IAny @object, IAction action) => true;
        protected override bool IsUnsecured => true;
    }
}
