/*
 * Combines data with a repeating key by XOR. xorBytes cycles the key over the source bytes; encode
 * XORs the UTF-8 bytes of the text and returns them as Base64, and decode reverses that with the
 * same key, since XOR with the same key twice restores the input.
 */
using System;
using System.Text;

namespace Chat
{
    public class Xor64
    {
        public static string xor(string str, string key)
        {
            string xorNew = string.Empty;
            for (int i = 0; i < str.Length; ++i)
            {
                if (i > key.Length - 1)
                {
                    // Doubling the key lets key[i] stay in range as i grows.
                    key += key;
                }
                // The XOR of two chars is an int, so its decimal digits are appended rather than a
                // character.
                xorNew += str[i] ^ key[i];
            }
            return xorNew;
        }

        static public byte[] xorBytes(byte[] source, byte[] key)
        {
            byte[] xor = new byte[source.Length];
            for (int i = 0; i < source.Length; ++i)
            {
                xor[i] = Convert.ToByte(source[i] ^ key[i % key.Length]);
            }
            return xor;
        }

        public static string encode(string str, string key)
        {
            byte[] b = System.Text.Encoding.UTF8.GetBytes(str);
            byte[] k = System.Text.Encoding.UTF8.GetBytes(key);
            return Convert.ToBase64String(xorBytes(b, k));
        }

        public static string decode(string str, string key)
        {
            byte[] k = System.Text.Encoding.UTF8.GetBytes(key);
            return System.Text.Encoding.UTF8.GetString(xorBytes(Convert.FromBase64String(str), k));
        }
    }
}
