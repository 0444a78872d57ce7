/*
 * Hashes the salt joined directly before the data, encoded as UTF-8, with SHA-1, and returns the
 * digest as a string from StringHelper.
 */
namespace Common.Crypto
{
    using System.Security.Cryptography;
    using System.Text;
    using Common.Helpers;

    public class SHA1Hasher
    {
        public static string Hash(string salt, string data)
        {
            SHA1 sha = SHA1.Create();
            byte[] hashed = sha.ComputeHash(Encoding.UTF8.GetBytes(salt + data));

            return StringHelper.ToString(hashed);
        }
    }
}
