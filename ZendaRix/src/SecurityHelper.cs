/*
 * Provides an MD5 hex digest and a TripleDES encryption keyed from a passphrase. Encrypt takes the
 * text as UTF-16 bytes and derives both key and IV from SHA-256 of the primer. EncryptReturnString
 * reads the resulting ciphertext bytes back as UTF-16 text.
 */
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace ZendaRix
{
    public class SecurityHelper
    {
        public static string Hash(string plainText)
        {
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            // ASCII encoding turns every non-ASCII character into '?', so inputs that differ only
            // there hash alike.
            byte[] plainTextBytes = System.Text.Encoding.ASCII.GetBytes(plainText);
            byte[] hashedBytes = md5.ComputeHash(plainTextBytes);
            StringBuilder sb = new StringBuilder(hashedBytes.Length);
            for (int i = 0; i < hashedBytes.Length; i++)
            {
                // Each byte becomes two lowercase hex digits, so the 16-byte digest yields 32
                // characters.
                sb.Append(string.Format("{0:x2}", hashedBytes[i]));
            }
            return sb.ToString();
        }

        public static byte[] Encrypt(string data, string primer)
        {
            using TripleDESCryptoServiceProvider tDESalg = new TripleDESCryptoServiceProvider();
            byte[] key = ConvertStringToByteArray(data);
            using ICryptoTransform encryptor = tDESalg.CreateEncryptor(Get24ByteKey(primer), Get8ByteInitializationVector(primer));
            // The provider defaults to CBC with PKCS7 padding, so the output is the UTF-16 length
            // rounded up to the next multiple of 8. For example, "ab" is 4 bytes and gives 8.
            byte[] encrypt = encryptor.TransformFinalBlock(key, 0, key.Length);

            return encrypt;
        }

        public static string EncryptReturnString(string data, string primer)
        {
            return ConvertByteArrayToString(Encrypt(data, primer));
        }

        private static byte[] ConvertStringToByteArray(string s)
        {
            byte[] array = new UnicodeEncoding().GetBytes(s);
            return array;
        }

        private static string ConvertByteArrayToString(byte[] ba)
        {
            string s = new UnicodeEncoding().GetString(ba);
            return s;
        }

        private static byte[] Get24ByteKey(string primer)
        {
            SHA256Managed sha = new SHA256Managed();
            byte[] temp = sha.ComputeHash(ConvertStringToByteArray(primer));
            // Keeps the first 24 of the 32 SHA-256 bytes, the size of a three-key TripleDES key.
            byte[] key = new byte[24];
            for (int i = 0; i < key.Length; i++)
                key.SetValue(temp.GetValue(i), i);

            return key;
        }

        private static byte[] Get8ByteInitializationVector(string primer)
        {
            SHA256Managed sha = new SHA256Managed();
            byte[] temp = sha.ComputeHash(ConvertStringToByteArray(primer));
            // These are the first 8 bytes of the same digest, so for a given primer the IV equals
            // the first 8 bytes of the key.
            byte[] key = new byte[8];
            for (int i = 0; i < key.Length; i++)
                key.SetValue(temp.GetValue(i), i);

            return key;
        }
    }
}
