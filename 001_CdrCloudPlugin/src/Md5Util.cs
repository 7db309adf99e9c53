/*
 * Hashes a string with MD5 and returns the 16-byte digest as 32 lowercase hex characters.
 */
using System.Security.Cryptography;
using System.Text;
using System.Linq;

namespace CdrCloudPlugin
{
    public class Md5Util
    {
        public static string GetMd5OfString(string input)
        {
            MD5 md5 = MD5.Create();
            // Encoding.Default depends on the runtime and the system code page, so non-ASCII input
            // can hash differently on different machines.
            byte[] bytes = Encoding.Default.GetBytes(input);
            byte[] hash = md5.ComputeHash(bytes);
            md5.Dispose();
            StringBuilder stringBuilder = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                stringBuilder.Append(hash[i].ToString("x2"));
            }
            return stringBuilder.ToString();
        }
    }
}
