using System;
using System.Collections.Generic;
using System.Linq;

namespace Ragtime.Security
{
    public partial class Principal
    {
        /// <summary>
        /// Thumbprints of the principals whose permissions come from the grants of ownerRef: for a
        /// user, the user with its roles; for a role, every user holding it and the role alone (the
        /// principal FromRole gives). An unknown ref gives none.
        /// </summary>
        public static IEnumerable<Guid> GetDependants(Guid ownerRef)
        {
            var user = User.Records(true).FirstOrDefault(_ => _.Ref == ownerRef);
            if (user != null)
                return new[] { GetThumprint(user.Ref, RefExtensions.ToValues(user.RoleRefs)) };

            var role = Role.Records(true).FirstOrDefault(_ => _.Ref == ownerRef);
            if (role == null)
                return Array.Empty<Guid>();

            return User.Records(true).ToArray()
                .Where(u => RefExtensions.ToValues(u.RoleRefs).Contains(ownerRef))
                .Select(u => GetThumprint(u.Ref, RefExtensions.ToValues(u.RoleRefs)))
                .Append(GetThumprint(User.Anonymous.Ref, new[] { ownerRef }))
                .Distinct()
                .ToArray();
        }
    }
}
