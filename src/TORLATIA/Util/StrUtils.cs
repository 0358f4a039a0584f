/*
 * Byte, string and stream helpers, mostly extension methods, for text-based wire data. They cover
 * zero-padded decimal and hex fields, ASCII hex parsing, CRLF-terminated lines and fixed-length
 * stream reads. They also build query-string, JSON and percent-encoded text from Hashtable
 * parameters. ToHexBytes and ToBytes feed PadLeft, HexToLong reads its text through SubArray, and
 * WriteLine goes through the Write extension.
 */
using System;
using System.Text;
using System.IO;
using System.Collections;
using UnityEngine;

namespace TORLATIA.Util {
    public static class StrUtils {


        /// <summary>
        /// Pads on the left to len by filling the front with padc and copying inp after it. When
        /// inp is already len or longer, the same array is returned untouched, not truncated.
        /// Example: {'1','2'} with padc 48 and len 5 gives "00012".
        /// </summary>
        public static byte[] PadLeft(byte[] inp, byte padc, int len)
        {
            int padlen = len - inp.Length;
            if (padlen > 0)
            {
                byte[] outp = new byte[len];
                for (int p = 0; p < padlen; p++)
                {
                    outp[p] = padc;
                }
                Array.ConstrainedCopy(inp, 0, outp, padlen, inp.Length);
                return outp;
            }
            else
            {
                return inp;
            }

        }

        public static byte[] ToHexBytes(long inp, int len)
        {
            // Example: inp 255 and len 4 give "FF", padded with 48 (the '0' character) to "00FF";
            // a negative value prints in its 16-digit two's-complement form.
            string str = inp.ToString("X").ToUpper();
            return PadLeft(System.Text.UTF8Encoding.UTF8.GetBytes(str), 48, len);
        }
        public static T[] SubArray<T>(this T[] data, int index, int length)
        {
            T[] result = new T[length];
            Array.Copy(data, index, result, 0, length);
            return result;
        }
        public static String GetString(this byte[] data)
        {
            return Encoding.ASCII.GetString(data);
        }
        public static String GetString(this byte[] data, int index, int length)
        {
            return Encoding.ASCII.GetString(data, index, length);
        }
        public static String GetString(this byte[] data, Encoding enc)
        {
            return enc.GetString(data);
        }
        public static String GetString(this byte[] data, int index, int length, Encoding enc)
        {
            return enc.GetString(data, index, length);
        }
        public static void Clear(this StringBuilder sb)
        {
            sb.Remove(0, sb.Length);
        }
        public static void Write(this Stream strm, byte[] data)
        {
            strm.Write(data, 0, data.Length);
        }
        public static int Read(this Stream strm, byte[] data)
        {
            int offset = 0;
            // Loops because Stream.Read may return fewer bytes than were asked for.
            while (offset < data.Length)
            {
                int len = strm.Read(data, offset, data.Length - offset);
                if (len == 0)
                {
                    // If the stream ends before data is full, the method returns 0; bytes already
                    // read stay in data.
                    return 0;
                }
                offset += len;
            }
            return data.Length;
        }
        public static String ReadLine(this Stream strm)
        {
            StringBuilder sb = new StringBuilder();
            int c;
            // Each byte becomes one char, so multi-byte encodings are not decoded. End of stream
            // returns whatever was collected, so both end of stream and a blank line give an empty
            // string.
            while ((c = strm.ReadByte()) >= 0)
            {
                // CR (13) is dropped anywhere and LF (10) ends the line, so both CRLF and bare LF
                // terminators work.
                if (c == 13)
                {
                    continue;
                }
                if (c == 10)
                {
                    break;
                }
                sb.Append((char)c);
            }
            return sb.ToString();
        }
        public static void WriteLine(this Stream strm, String line, Encoding enc)
        {
            strm.Write(enc.GetBytes(line + "\r\n"));
        }

        public static long HexToLong(byte[] inp)
        {
            return HexToLong(inp, 0, inp.Length);
        }
        public static long HexToLong(byte[] inp, int offset, int len)
        {
            String str = System.Text.Encoding.ASCII.GetString(inp.SubArray(offset, len));
            // The bytes are read as ASCII hex text in base 16: "1F" gives 31.
            return Convert.ToInt64(str, 16);
        }

        public static byte[] ToBytes(int inp, int len)
        {
            // Decimal text padded with '0': ToBytes(42, 4) gives "0042".
            return PadLeft(System.Text.UTF8Encoding.UTF8.GetBytes(string.Empty + inp), 48, len);
        }

        public static int ReadStream(Stream iss, byte[] store, int size)
        {
            int remain = size;
            int len = 0;
            // Reads into store at offset size - remain until size bytes arrive or a read returns
            // 0.
            while (remain > 0 && (len = iss.Read(store, size - remain, remain)) > 0)
            {
                remain -= len;
            }
            // Only a stream that ends after some but not all bytes throws. Reading nothing at all
            // returns 0, and success returns the length of the last chunk, not size.
            if (len <= 0 && remain < size)
            {
                throw new IOException("socket corrupted.");
            }
            return len;
        }

        private static string HEXSTRS = "0123456789ABCDEF";
        public static bool IsNull(object obj)
        {
            // Treats null, the empty string and the literal text "null" alike.
            return (obj == null || string.Empty.Equals(obj) || "null".Equals(obj));
        }

        public static string BytesToHex(byte[] inp)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < inp.Length; i++)
            {
                // Writes the high nibble, then the low nibble, then a space: {0xAB, 0x01} gives
                // "AB 01 " with a trailing space.
                sb.Append((char)(HEXSTRS[(inp[i] & 0xf0) >> 4] & 0xff));
                sb.Append((char)(HEXSTRS[inp[i] & 0x0f] & 0xff));
                sb.Append(' ');
            }
            return sb.ToString();
        }

        public static string BuildHttpParams(this Hashtable prms)
        {
            return BuildHttpParams(prms, false);
        }
        /// <summary>
        /// Keys and values are cast to string, so a non-string entry throws InvalidCastException.
        /// Hashtable enumeration order is not defined, so pair order can vary between tables.
        /// </summary>
        public static string BuildHttpParams(this Hashtable prms, bool isJson)
        {
            StringBuilder sb = new StringBuilder();
            if (isJson)
            {
                TORLATIA.Net.JsonBase.JsonObject json = new TORLATIA.Net.JsonBase.JsonObject();
                IDictionaryEnumerator it = prms.GetEnumerator();
                while (it.MoveNext())
                {
                    DictionaryEntry entry = (DictionaryEntry)it.Current;
                    json.Put(entry.Key, (string)entry.Value);
                }
                json.ToJsonString(sb);
            }
            else
            {
                IDictionaryEnumerator it = prms.GetEnumerator();
                while (it.MoveNext())
                {
                    DictionaryEntry entry = (DictionaryEntry)it.Current;
                    sb.Append(Uri.EscapeDataString((string)entry.Key));
                    sb.Append("=");
                    sb.Append(Uri.EscapeDataString((string)entry.Value));
                    sb.Append("&");
                }
                // Drops the & left after the last pair; an empty table gives an empty string.
                if (sb.Length > 0 && sb[sb.Length - 1] == '&') sb.Remove(sb.Length - 1, 1);
            }
            return sb.ToString();
        }

        public static String[] SortedKeys(this Hashtable prms)
        {
            System.Collections.ArrayList keylist = new System.Collections.ArrayList();
            IDictionaryEnumerator it = prms.GetEnumerator();
            while (it.MoveNext())
            {
                DictionaryEntry entry = (DictionaryEntry)it.Current;
                keylist.Add((string)entry.Key);
            }
            // Sorting gives a repeatable key order, which enumerating the Hashtable itself does
            // not.
            keylist.Sort();
            return (String[])keylist.ToArray(typeof(string));
        }

        public static void AddAll(this Hashtable dest, Hashtable src)
        {
            IDictionaryEnumerator it = src.GetEnumerator();
            while (it.MoveNext())
            {
                DictionaryEntry entry = (DictionaryEntry)it.Current;
                // Hashtable.Add throws on a key already in dest, and entries copied before it stay
                // in dest.
                dest.Add(entry.Key, entry.Value);
            }
        }

        public static string PercentEncode(Hashtable map, string delim)
        {
            StringBuilder sb = new StringBuilder();
            IDictionaryEnumerator it = map.GetEnumerator();
            while (it.MoveNext())
            {
                DictionaryEntry entry = (DictionaryEntry)it.Current;
                // The delimiter goes only between pairs, never at either end.
                if (sb.Length > 0) sb.Append(delim);
                sb.Append(PercentEncode((string)entry.Key));
                sb.Append('=');
                sb.Append(PercentEncode((string)entry.Value));
            }
            return sb.ToString();
        }
        static readonly string ALPHANUMERIC = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
        public static string RandonAlphaNumeric(int len)
        {
            System.Random gen = new System.Random();
            StringBuilder retv = new StringBuilder();
            for (int i = 0; i < len; i++)
            {
                // Each character is drawn from the 62 characters in ALPHANUMERIC.
                retv.Append(ALPHANUMERIC[gen.Next(ALPHANUMERIC.Length)]);
            }
            return retv.ToString();
        }

        public static string PercentEncode(string sin)
        {
            // After EscapeDataString, any '+' becomes %20, '*' becomes %2A, and %7E is turned back
            // into a literal '~'.
            return Uri.EscapeDataString(sin).Replace
                ("+", "%20").Replace("*", "%2A").Replace("%7E", "~");
        }

        public static void Main(string[] args)
        {
            // Console demo that prints the UTF-8 bytes of a sample string through BytesToHex.
            byte[] outp = Encoding.UTF8.GetBytes("한글");
            System.Console.WriteLine("hex string: " + StrUtils.BytesToHex(outp));
        }
    }
}
