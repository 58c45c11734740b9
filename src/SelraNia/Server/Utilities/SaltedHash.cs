using System;
using System.Security.Cryptography;
using System.Text;

namespace SelraNia.Server.Utilities
{
    /// <summary>
    /// Hashes passwords as the dashboard's principal store keeps them: SHA-256 of the salt and the password, in Base64.
    /// </summary>
    public static class SaltedHash
    {
        private const string Salt = "SelraNia.Dashboard:";

        public static string ComputeHash(string password)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(Salt + password)));
            }
        }
    }
}
