/*
 * Presents the data of a chunked transfer-encoded stream as a plain read-only stream. Each chunk
 * starts with a hexadecimal size line; ReadHeader reads that size into remain. ReadByte and Read
 * consume data bytes, counting remain down and position up, and move on to the next chunk header
 * when remain reaches zero. Reads are serialized by a lock on the instance, and Close hands
 * cleanup to the supplied IDestroyer.
 */
using System;
using System.IO;
using System.Text;

using TORLATIA.Util;

namespace TORLATIA.Net
{
    /// <summary>
    /// chunked ストリーム．
    /// </summary>
    public class ChunkedStream : Stream
    {
        private long remain;
        private long position;
        private Stream strm;
        private IDestroyer dstr;
        private bool endstream;
        
        public ChunkedStream(Stream strm, IDestroyer dstr) {
            this.strm = strm;
            // remain of -1 means no chunk header has been read yet; 0 means the current chunk is
            // used up and its trailing line break is still unread.
            this.remain = -1;
            this.dstr = dstr;
            this.endstream = false;
            this.position = 0;
        }

        public override bool CanRead {
            get { return true; }
        }

        public override bool CanSeek {
            get { return false; }
        }

        public override bool CanWrite {
            get { return false; }
        }

        public override long Length {
            get { throw new NotSupportedException(); }
        }

        public override long Position {
            get {
                return position;
            }
            set {
                throw new NotSupportedException();
            }
        }

        public override void Flush() {
            throw new NotSupportedException();
        }

        public override long Seek(long offset, SeekOrigin origin) {
            throw new NotSupportedException();
        }

        public override void SetLength(long value) {
            throw new NotSupportedException();
        }

		public override void Write(byte[] buffer, int offset, int count) {
			throw new NotSupportedException();
		}

        /// <summary>
        /// Reads one line byte by byte, dropping CR and stopping at LF or end of stream; each byte
        /// becomes one char, so only single-byte text comes through intact.
        /// </summary>
        private static String ReadLine(Stream strm) {
            StringBuilder sb = new StringBuilder();
            int oneChr;
            while ((oneChr = strm.ReadByte()) >= 0) {
                if (oneChr == 0x0D) continue; // cr
                if (oneChr == 0x0A) break; // lf
                sb.Append((char) oneChr);
            }
            return sb.ToString();
        }

        private int ReadHeader() {

            if (endstream)
                return -1;

            // Skips the line break that follows the previous chunk's data, before the next size
            // line.
            if (remain == 0)
                ReadLine(strm);

            String s = ReadLine(strm);

            // When StrUtils.IsNull holds for the size line, the stream is marked ended and later
            // reads return at once.
            if (StrUtils.IsNull(s)) {
                endstream = true;
                return -1;
            }

            // The size line is parsed as base 16, so "1a" gives 26. A size of 0 returns 0, which
            // ReadByte treats as end of data.
            remain = Convert.ToInt32(s, 16);

            return (int)remain;
        }

        public override int ReadByte() {
            lock(this) {
                int rlen = 0;
                if (remain <= 0) {
                    rlen = ReadHeader();
                    if (rlen <= 0)
                        return -1;
                }
                remain--;
                position++;
                rlen = strm.ReadByte();
                return rlen;
            }
        }

        public override int Read(byte[] b, int off, int len) {
            lock(this) {
                int rlen = 0;
                if (remain <= 0) {
                    rlen = ReadHeader();
                    if (rlen < 0)
                        return 0;
                }

                // When the current chunk holds at least len bytes, one underlying read is enough;
                // it may still return fewer than len bytes.
                if (remain >= len) {
                    int n = strm.Read(b, off, len);
                    if (n > 0) {
                        remain -= n;
                        position += n;
                    }
                    return n;
                }

                int ral = 0;
                int n2 = 0;
                int offset = off;
                int blen = (int) remain;
                // Otherwise bytes are copied across chunk boundaries. Example: remain 3, len 10,
                // next chunk 5: it reads 3, reads the next header, then asks for min(7, 5) = 5,
                // returning 8 if the chunk after that has size 0.
                while ((n2 = strm.Read(b, offset, blen)) > 0) {
                    remain -= n2;
                    position += n2;
                    ral += n2;
                    offset += n2;
                    len -= n2;

                    if (len <= 0) {
                        break;
                    }

                    if (remain == 0) {
                        rlen = ReadHeader();
                        if (rlen < 0) {
                            break;
                        }
                    }

                    if (len < remain) {
                        blen = len;
                    } else {
                        blen = (int) remain;
                    }
                }

                return ral;
            }
        }

        /// <summary>
        /// The wrapped stream is not closed here; cleanup is whatever the IDestroyer given to the
        /// constructor does.
        /// </summary>
        public override void Close() {
            lock(this) {
                dstr.Destroy();
            }
        }
    }
}
