// Stand-in for the zlib stream library: ZOutputStream with a level deflates what is written into
// the wrapped stream (zlib format), without one it inflates what is written. The work is done by
// System.IO.Compression.ZLibStream.
using System.IO;
using System.IO.Compression;

namespace zlib
{
    public class ZOutputStream : Stream
    {
        readonly Stream output;
        readonly ZLibStream deflater;
        readonly MemoryStream compressed;

        public ZOutputStream(Stream output, int level)
        {
            this.output = output;
            // Levels 1 to 5 map to Fastest and 6 to 9 to Optimal, while zlib honours each level.
            CompressionLevel l = level == 0 ? CompressionLevel.NoCompression
                : level < 0 || level >= 6 ? CompressionLevel.Optimal : CompressionLevel.Fastest;
            deflater = new ZLibStream(output, l, true);
        }

        public ZOutputStream(Stream output)
        {
            this.output = output;
            compressed = new MemoryStream();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (deflater != null) deflater.Write(buffer, offset, count);
            else compressed.Write(buffer, offset, count);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (deflater != null) deflater.Dispose();
                else
                {
                    compressed.Position = 0;
                    // Inflated bytes reach the wrapped stream only on Dispose, while zlib's stream
                    // inflates as data is written.
                    using (ZLibStream inflater = new ZLibStream(compressed, CompressionMode.Decompress)) inflater.CopyTo(output);
                }
            }
            base.Dispose(disposing);
        }

        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { throw new System.NotSupportedException(); } }
        public override long Position { get { throw new System.NotSupportedException(); } set { throw new System.NotSupportedException(); } }
        public override void Flush() { deflater?.Flush(); }
        public override int Read(byte[] buffer, int offset, int count) { throw new System.NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new System.NotSupportedException(); }
        public override void SetLength(long value) { throw new System.NotSupportedException(); }
    }
}
