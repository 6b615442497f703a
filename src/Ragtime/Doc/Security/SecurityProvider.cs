/*
 * Sets the current principal from a user token and answers whether that principal may view or edit
 * a named book. The check asks the documentation guard with the view or update action inside a
 * database scope.
 */
using Ragtime.Data;
using Ragtime.Security;

namespace Ragtime.Doc.Security
{
    public class SecurityProvider : ISecurityProvider
    {
        public void Authenticate(string userToken)
        {
            try
            {
                Principal.Current = Principal.FromToken(userToken);
            }
            catch
            {
                // Any exception while resolving the token leaves the caller anonymous instead of
                // failing.
                Principal.Current = Principal.Anonymous;
            }
        }

        public bool IsBookPermitted(string name)
        {
            using (Database.Use())
            {
                return Guard.Insance.Permitted(new GuardedBook { Name = name }, new ViewAction());
            }
        }

        public bool IsBookEditable(string name)
        {
            using (Database.Use())
            {
                return Guard.Insance.Permitted(new GuardedBook { Name = name }, new UpdateAction());
            }
        }
    }
}
