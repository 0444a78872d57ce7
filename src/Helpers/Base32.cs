/*
 * Moves bits through an int accumulator. Encoding adds 8 bits per byte and writes one character
 * for each full 5 bits. Decoding adds 5 bits per character and writes one byte for each full 8
 * bits, so a round trip gives back the same bytes.
 */
using System;
using System.Text;

namespace Common.Helpers
{
    /// <summary>
    /// Base32 with the alphabet A-Z, 2-7 and no padding; letters are read in either case.
    /// </summary>
    public static class Base32
    {
        private const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

        public static string ToBase32String(byte[] data)
        {
            StringBuilder result = new StringBuilder();
            int buffer = 0, bits = 0;
            foreach (byte b in data)
            {
                // Shifting without masking makes buffer overflow on long input; this does no harm,
                // since only the low bits + 5 bits are ever read.
                buffer = (buffer << 8) | b;
                bits += 8;
                while (bits >= 5)
                {
                    bits -= 5;
                    result.Append(Alphabet[(buffer >> bits) & 31]);
                }
            }
            // The leftover bits are padded with zeros on the right. For example, the byte 0xFF
            // gives '7' from its top five bits, and its last three bits shifted left by 2 give 28,
            // which is '4', so the result is "74".
            if (bits > 0)
            {
                result.Append(Alphabet[(buffer << (5 - bits)) & 31]);
            }
            return result.ToString();
        }

        public static byte[] FromBase32String(string text)
        {
            // The length rounds down and leftover padding bits are dropped. "74" gives 10 * 5 / 8
            // = 1 byte, which is 1020 >> 2 = 255.
            byte[] result = new byte[text.Length * 5 / 8];
            int buffer = 0, bits = 0, index = 0;
            foreach (char c in text.ToUpperInvariant())
            {
                int value = Alphabet.IndexOf(c);
                // '=' padding, spaces and other separators are not in the alphabet, so they throw.
                if (value < 0)
                {
                    throw new FormatException("Not a base32 character: " + c);
                }
                buffer = (buffer << 5) | value;
                bits += 5;
                if (bits >= 8)
                {
                    bits -= 8;
                    result[index++] = (byte)(buffer >> bits);
                }
            }
            return result;
        }
    }
}
