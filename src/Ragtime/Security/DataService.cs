/*
 * Hooks authentication into the data service. For each request it reads the "user" token, sets the
 * current principal from it, falls back to anonymous on any failure, and writes an "authenticated"
 * flag into the response.
 */
using Newtonsoft.Json.Linq;
using Ragtime.DataService;
using Ragtime.Serialization;
using Ragtime.Runtime;

namespace Ragtime.Security
{
    class DataService
    {
        [Init]
        static void Initialize()
        {
            Ragtime.DataService.Service.OnAuthenticate += Authenticate;
        }

        static void Authenticate(Context context)
        {
            // A missing "user" property leaves user null, which makes token null.
            if (!context.Request.TryGetValue("user", out JToken user)) user = null;
            var token = (string)user;
            switch (token)
            {
                // The literal strings "null" and "undefined" are treated as no token at all.
                case "null":
                case "undefined":
                    token = null;
                    break;
            }

            try
            {
                Principal.Current = Principal.FromToken(token);
            }
            catch
            {
                Principal.Current = Principal.Anonymous;
            }

            context.Response.WritePropertyName("authenticated");
            context.Response.WriteValue(Principal.Current.User.IsAuthenticated);
        }
    }
}
