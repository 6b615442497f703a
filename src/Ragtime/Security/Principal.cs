using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Ragtime.Data;

#nullable enable

namespace Ragtime.Security
{
    /// <summary>
    /// Represents an authenticated user.
    /// </summary>
    public partial class Principal : System.Security.Principal.IPrincipal
    {
        static Principal? _Anonymous;

        /// <summary>
        /// AsyncLocal makes the current principal flow with the async execution context instead of
        /// being bound to a single thread.
        /// </summary>
        static readonly AsyncLocal<Principal?> _Principal = new AsyncLocal<Principal?>();
        Dictionary<Guid, Role> _Roles = new Dictionary<Guid, Role>();
        PermissionItem[] _Permissions = new PermissionItem[0];
        /// <summary>
        /// Keys are byte arrays, so the comparer is needed to compare them by content. Without it,
        /// lookups would compare references and never match.
        /// </summary>
        Dictionary<byte[], bool> _PermissionIndex = new Dictionary<byte[], bool>(new ByteArrayComparer());

        /// <summary>
        /// Gets the current principal. If the current thread has no principal, it will return Principal.Anonymous.
        /// </summary>
        public static Principal Current
        {
            get
            {
                return _Principal.Value ?? Anonymous;
            }
            // Assigning null resets the current principal to Anonymous, so Current never returns
            // null.
            internal set
            {
                if (value == null)
                    value = Anonymous;
                _Principal.Value = value;
            }
        }

        /// <summary>
        /// The principal's user.
        /// </summary>
        public User User { get; private set; }

        /// <summary>
        /// The principal's presentation.
        /// </summary>
        public string? Presentation { get; private set; }

        /// <summary>
        /// Gets the roles the principal presents.
        /// </summary>
        public IEnumerable<Role> Roles => _Roles.Values;

        /// <summary> 
        /// A thumbprint, uniquely identifying the user with his roles. Useful for caching. 
        /// </summary>
        public Guid Thumbprint { get; private set; }

        /// <summary>
        /// Bypass all security checks.
        /// </summary>

        public bool IsUnrestricted { get; }



        System.Security.Principal.IIdentity System.Security.Principal.IPrincipal.Identity => User;



        /// <summary>
        /// Returns whether a principal presents a role. For backwards compatibility the name of the role 
        /// can also be referenced.
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public bool IsInRole(string role) => _Roles.Values.Any(a => a.Name == role);
        /// <summary>
        /// Returns whether a principal presents a role.
        /// </summary>
        /// <param name="roleRef"></param>
        /// <returns></returns>
        public bool IsInRole(Guid roleRef) => _Roles.ContainsKey(roleRef);
        /// <summary>
        /// Returns whether a principal presents a role.
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public bool IsInRole(Role role) => _Roles.ContainsKey(role.Ref);

        /// <summary>
        /// Gets an explicitly given permission for a principal given an action and a permission object.
        /// </summary>
        /// <param name="action"></param>
        /// <param name="po"></param>
        /// <returns></returns>
        public bool? GetExplicitPermission(PermissionObject po, IAction action)
        {
            if (po == null || action == null)
                return null;
            else
            {
                // Only the object and action form the key; the value is what gets stored. If there
                // is no entry, the result is null, meaning no explicit grant exists.
                if (!_PermissionIndex.TryGetValue(PermissionKey(po, action.Id), out bool value))
                    return null;
                else
                    return value;
            }
        }

        /// <summary>
        /// Gets all explicit permissions for a principal.
        /// </summary>
        public IEnumerable<PermissionItem> GetExplicitPermissions => _Permissions;

        static byte[] PermissionKey(PermissionObject po, Guid actionId) => new ByteArrayBuilder().Append(po.FullName).Append(actionId).Build();

        /// <summary>
        /// Gets the thumbprint for a userOrRoleRef.
        /// </summary>
        public static Guid GetThumprint(Guid userRef, IEnumerable<Guid>? roleRefs)
        {
            // Roles are sorted, so the same user with the same set of roles always gives the same
            // thumbprint, whatever order the roles arrive in.
            var builder = new ByteArrayBuilder();
            builder.Append(userRef);
            // If roleRefs is null, only the user ref is hashed. The result is then the same as
            // passing an empty role list.
            if(roleRefs!=null)
            foreach (var roleRef in roleRefs.OrderBy(a => a))
                builder.Append(roleRef);
            return Utils.MurmurGuid(builder.Build());
        }

        /// <summary>
        /// Principal from user.
        /// </summary>
        /// <param name="user"></param>
        /// <returns></returns>
        public static Principal FromUser(User user) => new Principal(user, user.GetRoles(true));

        /// <summary>
        /// Principal from role.
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public static Principal FromRole(Role role) => new Principal(null, new[] { role });

        /// <summary>
        /// Principal from user ref. Returns, if cached being true, a cached version of a principal.
        /// </summary>
        /// <param name="ref"></param>
        /// <param name="cached"></param>
        /// <returns></returns>
        public static Principal FromUserRef(Guid @ref, bool cached)
        {
            // An empty ref returns Anonymous without touching the cache or the database. FromToken
            // relies on this for tokens that are missing or invalid.
            if (@ref == Guid.Empty)
                return Anonymous;
            else if (cached)
                return Cache.GetOrAdd(@ref, LoadFromDatabase);
            else
                return LoadFromDatabase(@ref);
        }

        /// <summary>
        /// Generates a principal from a token (see: GetToken() method).
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public static Principal? FromToken(string? token)
        {
            Guid userRef;

            if (token.IsNullOrEmpty())
                userRef = Guid.Empty;
            else
            {
                // Any failure (bad Base64, failed unprotection, a bad Guid) is turned into the
                // empty ref, so an invalid token yields Anonymous instead of an exception.
                try
                {
                    string raw = Utils.FromUtf8(DataProtector.Unprotect(Convert.FromBase64String(token)));
                    // The token is "userRef/random guid". Only the part before the first slash is
                    // used.
                    userRef = Guid.Parse(raw.Split('/')[0]);
                }
                catch
                {
                    userRef = Guid.Empty;
                }
            }

            // Token logins always go through the principal cache.
            return FromUserRef(userRef, true);
        }


        /// <summary>
        /// Generates a unique token.
        /// </summary>
        /// <returns></returns>
        public string GetToken() => Convert.ToBase64String(DataProtector.Protect(Utils.AsUtf8(string.Format("{0}/{1}", User.Ref, Guid.NewGuid()))));

        private Principal(User? user, IEnumerable<Role>? roles)
        {
            User = user ?? User.Anonymous;

            // ToDictionary throws if two roles share the same Ref.
            _Roles = roles?.ToDictionary(a => a.Ref) ?? new Dictionary<Guid, Role>();

            Presentation = User.Presentation;

            // If the user has no presentation of its own, the first role's presentation is used,
            // which covers principals built from a role alone.
            if (Presentation.IsNullOrEmpty())
                Presentation = Roles.FirstOrDefault()?.Presentation;

            HashSet<Guid> roleRefs = Roles.Select(a => a.Ref).ToHashSet();
            Guid[] ownerRefs = roleRefs.Append(User.Ref).ToArray();

            // Anonymous users never load grants from storage, so they have no explicit
            // permissions; a principal built from roles alone loads its roles' grants.
            if (!User.IsAnonymous || roleRefs.Count > 0)
            {

                _Permissions = Permission.Records().Where(_ => ownerRefs.Contains(_.OwnerRef)).Select(_ => new PermissionItem()
                {
                    ActionId = _.ActionId,
                    OwnerRef = _.OwnerRef,
                    Object = new PermissionObject(_.PermissionObject),
                    Value = _.Permitted
                })
                .ToArray();
            }
            else
                _Permissions = Array.Empty<PermissionItem>();

            // The order of these passes sets precedence: role allow, then role deny, then user
            // allow, then user deny. Later passes overwrite earlier ones, so deny beats allow at
            // the same level and user grants beat role grants.
            foreach (var item in _Permissions.Where(a => a.Value && roleRefs.Contains(a.OwnerRef)))
                _PermissionIndex[PermissionKey(item.Object, item.ActionId)] = true;
            foreach (var item in _Permissions.Where(a => !a.Value && roleRefs.Contains(a.OwnerRef)))
                _PermissionIndex[PermissionKey(item.Object, item.ActionId)] = false;
            foreach (var item in _Permissions.Where(a => a.Value && a.OwnerRef == User.Ref))
                _PermissionIndex[PermissionKey(item.Object, item.ActionId)] = true;
            foreach (var item in _Permissions.Where(a => !a.Value && a.OwnerRef == User.Ref))
                _PermissionIndex[PermissionKey(item.Object, item.ActionId)] = false;

            // The thumbprint is derived from the user and the roles actually held. Two principals
            // with the same user and the same role set share a thumbprint.
            Thumbprint = GetThumprint(User.Ref, Roles.Select(a => a.Ref));
        }

        /// <summary>
        /// Anonymous principal.
        /// </summary>
        public static Principal Anonymous = Utils.Cached(ref _Anonymous, () => FromUser(User.Anonymous));

        internal static Principal LoadFromDatabase(Guid userRef)
        {
            // A database scope is opened for the load, so that User.Get and the grant query inside
            // the constructor run within it.
            using (Database.Use())
            {
                return FromUser(User.Get(userRef));
            }
        }
    }
}
