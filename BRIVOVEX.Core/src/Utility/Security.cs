using System;
using System.Security.Cryptography;
using System.Text;

namespace BRIVOVEX.Core.Utility
{
    /// <summary>
    /// Password hashing for the accounts the client creates: SHA-256 of the UTF-8 text, as Base64.
    /// </summary>
    public static class Security
    {
        public static string HashPassword(string password)
        {
            using (var sha = SHA256.Create())
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? "")));
        }
    }
}
