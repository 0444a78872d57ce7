/*
 * Decrypts a license string made of fixed-width Base64 blocks, each RSA-decrypted with OAEP
 * padding using the embedded XML key, and returns the joined plaintext as UTF-8 text.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Text;
using System.Security.Cryptography;
using System.Collections;

namespace Common.Crypto
{
    public class RSADecryptor
    {
        public string GetLicenseFromString(string licenseString)
        {
            return Encoding.UTF8.GetString(DecryptBytes(licenseString, 512, KeyPublicPrivate));
        }

        private byte[] DecryptBytes(string inputString, int dwKeySize, string xmlString)
        {
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(dwKeySize);
            rsa.FromXmlString(xmlString);

            // Base64 length of one ciphertext block: 512 bits give 64 bytes, and 64 % 3 = 1, so
            // 21*4+4 = 88 characters.
            int base64BlockSize = ((dwKeySize / 8) % 3 != 0) ?
                (((dwKeySize / 8) / 3) * 4) + 4 : ((dwKeySize / 8) / 3) * 4;
            // Integer division means characters past the last full block are ignored.
            int iterations = inputString.Length / base64BlockSize;

            ArrayList arrayList = new ArrayList();
            for (int i = 0; i < iterations; i++)
            {
                byte[] encryptedBytes = Convert.FromBase64String(
                    inputString.Substring(base64BlockSize * i, base64BlockSize));
                arrayList.AddRange(rsa.Decrypt(encryptedBytes, true));
            }
            return arrayList.ToArray(Type.GetType("System.Byte")) as byte[];
        }

        private string KeyPublicPrivate =
            "<RSAKeyValue>RSA_PRIVATE_KEY_PLACEHOLDER</RSAKeyValue>";
    }
}
