// Stand-in for the maker's hex utility (com.dalrodor.modbus.util), which cannot be had:
// packs hex digit pairs into bytes and back, as the logger's clock and batch times are sent.
using System;
using System.Text;

namespace com.dalrodor.modbus.util
{
    public class HexEncoding
    {
        /// <summary>
        /// Packs each pair of hex digits into one byte, so "0025121319" gives 00 25 12 13 19. An odd
        /// last digit is dropped; discarded tells how many characters were not used.
        /// </summary>
        public static byte[] GetBytes(string hexString, out int discarded)
        {
            byte[] bytes = new byte[hexString.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
            discarded = hexString.Length % 2;
            return bytes;
        }

        /// <summary>
        /// Two upper-case hex digits per byte.
        /// </summary>
        public static string ToString(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
                sb.Append(b.ToString("X2"));
            return sb.ToString();
        }
    }
}
