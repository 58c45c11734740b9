using System;
using System.Text;
using System.Web;
using System.Web.Security;
using SelraNia.Shared.Web.Common.Entities;

namespace SelraNia.Server.Utilities
{
    /// <summary>
    /// Who makes the current request.
    /// </summary>
    public static class PrincipalInfo
    {
        public static bool IsAnonymous()
        {
            var user = HttpContext.Current.User;
            return user == null || !user.Identity.IsAuthenticated;
        }

        /// <summary>
        /// Whether the value of the ABUID cookie is a sign-in ticket that this site issued.
        /// </summary>
        public static bool IsSignedIn(string ticket)
        {
            try
            {
                return FormsAuthentication.Decrypt(ticket) != null;
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// Asks the browser for a user name and password (HTTP Basic); null while the request carries none.
        /// </summary>
        public static User LoginScreen()
        {
            HttpContext context = HttpContext.Current;
            string header = context.Request.Headers["Authorization"];
            if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                context.Response.StatusCode = 401;
                context.Response.AddHeader("WWW-Authenticate", "Basic realm=\"Process Explorer\"");
                return null;
            }

            string credentials = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6)));
            int colon = credentials.IndexOf(':');
            return new User { Username = credentials.Substring(0, colon), Password = credentials.Substring(colon + 1) };
        }
    }
}
