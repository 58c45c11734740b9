/*
 * Holds the user name and password that LoginScreen reads from an HTTP Basic header.
 */
namespace SelraNia.Shared.Web.Common.Entities
{
    public class User
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
