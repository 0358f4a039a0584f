/*
 * Compresses strings with zlib and inflates zlib data back to bytes, with optional Base64
 * wrapping. EncodeB64 feeds Encode and DecodeB64 feeds Decode. Both directions write through a
 * ZOutputStream into a MemoryStream and return its contents.
 */
using System;
using System.Text;
using System.IO;

namespace TORLATIA.Util {
    public static class Zipper
    {

        public static string EncodeB64(string s, Encoding charset)
        {
            return Convert.ToBase64String(Encode(s, charset));
        }
        public static byte[] Encode(string s, Encoding charset)
        {
            using (MemoryStream instrm = new MemoryStream())
            {
                // Level -1 is zlib's default compression level; disposing the zlib stream before
                // ToArray finishes the compressed output.
                using (zlib.ZOutputStream io = new zlib.ZOutputStream(instrm, -1))
                {
                    // Write(byte[]) here is the StrUtils stream extension, which writes the whole
                    // array.
                    io.Write(charset.GetBytes(s));
                }
                return instrm.ToArray();
            }
        }
        public static byte[] DecodeB64(string s)
        {
            return Decode(Convert.FromBase64String(s));
        }
        public static byte[] Decode(byte[] inbytes)
        {
            using (MemoryStream outstrm = new MemoryStream())
            {
                // Without a level argument ZOutputStream inflates, so the same write path
                // decompresses here. The result is raw bytes, and turning them back into text is
                // left to the caller.
                using (zlib.ZOutputStream io = new zlib.ZOutputStream(outstrm))
                {
                    io.Write(inbytes);
                }
                return outstrm.ToArray();
            }
        }
    }
}
