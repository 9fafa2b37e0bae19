// Stand-in for the maker's byte utility (com.dalrodor.util), which cannot be had.
using System;

namespace com.dalrodor.util
{
    public class ByteUtility
    {
        /// <summary>
        /// The bytes as hex pairs separated by spaces, e.g. "0A FF 10", for the trace logs.
        /// </summary>
        public static string ByteArrayToString(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", " ");
        }
    }
}
