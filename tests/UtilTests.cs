/*
 * Unit tests for the TORLATIA helpers: hex and decimal padding, percent encoding, stream reads,
 * zlib packing, XTool random and parsing, ThreadWrapper, the chunked-transfer stream and the
 * clipboard. The class does not derive from EngineTest, so no engine reset happens first. Only the
 * resource checks register assets, and they do it themselves.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using TORLATIA.Net;
using TORLATIA.Tool;
using TORLATIA.Util;
using UnityEngine;
using Xunit;

public class UtilTests
{
    [Fact]
    public void StrUtilsHexPaddingAndEncoding()
    {
        // 255 becomes "FF", padded on the left with '0' to width 4.
        Assert.Equal("00FF", Encoding.ASCII.GetString(StrUtils.ToHexBytes(255, 4)));
        Assert.Equal(255, StrUtils.HexToLong(Encoding.ASCII.GetBytes("00FF")));
        // -1 survives the round trip, so the 4-digit hex form is read back as a negative value.
        Assert.Equal(-1, StrUtils.HexToLong(StrUtils.ToHexBytes(-1, 4)));
        byte[] longer = Encoding.ASCII.GetBytes("12345");
        // Here 48 is ASCII '0'. The input is already longer than width 3, so the same array comes
        // back.
        Assert.Same(longer, StrUtils.PadLeft(longer, 48, 3));
        Assert.Equal("00042", Encoding.ASCII.GetString(StrUtils.ToBytes(42, 5)));
        // Each byte becomes two uppercase digits followed by a space, including the last one.
        Assert.Equal("0A FF ", StrUtils.BytesToHex(new byte[] { 10, 255 }));
        Assert.Equal("a%20b%2A~", StrUtils.PercentEncode("a b*~"));
        // Both the string "null" and the empty string count as null, but the integer 0 does not.
        Assert.True(StrUtils.IsNull("null") && StrUtils.IsNull("") && !StrUtils.IsNull(0));
        Assert.Equal(new[] { "a", "b" }, new Hashtable { { "b", "2" }, { "a", "1" } }.SortedKeys());
        Assert.Equal("k=v%20w", new Hashtable { { "k", "v w" } }.BuildHttpParams());
    }

    [Fact]
    public void StreamsReadWholeBuffersAndReportShortOnes()
    {
        byte[] buf = new byte[4];
        // Read returns the buffer length only when it fills the whole buffer; a 2-byte stream
        // gives 0, not 2.
        Assert.Equal(4, StrUtils.Read(new MemoryStream(new byte[] { 1, 2, 3, 4, 5 }), buf));
        Assert.Equal(0, StrUtils.Read(new MemoryStream(new byte[] { 1, 2 }), buf));
        // The '\r' is dropped and reading stops at '\n'.
        Assert.Equal("line", StrUtils.ReadLine(new MemoryStream(Encoding.ASCII.GetBytes("li\rne\nrest"))));
        // Asking ReadStream for 4 bytes from a 1-byte stream throws instead of returning a short
        // count.
        Assert.Throws<IOException>(() => StrUtils.ReadStream(new MemoryStream(new byte[] { 1 }), buf, 4));
    }

    [Fact]
    public void ZipperRoundTripsThroughZlib()
    {
        // Repetition makes the text compressible, and the non-ASCII characters check a multi-byte
        // UTF-8 round trip.
        string text = string.Concat(Enumerable.Repeat("survivor 한글 ", 50));
        byte[] packed = Zipper.Encode(text, Encoding.UTF8);
        // 0x78 is the usual first byte of a zlib header.
        Assert.Equal(0x78, packed[0]);
        Assert.True(packed.Length < Encoding.UTF8.GetByteCount(text));
        Assert.Equal(text, Encoding.UTF8.GetString(Zipper.Decode(packed)));
        Assert.Equal(text, Encoding.UTF8.GetString(Zipper.DecodeB64(Zipper.EncodeB64(text, Encoding.UTF8))));
    }

    [Fact]
    public void XToolRandomRangesParsingAndResources()
    {
        for (int i = 0; i < 200; i++)
        {
            // Rand(1, 5) may return either bound, while Rand(3) stays between 0 and 2.
            Assert.InRange(XTool.Rand(1, 5), 1, 5);
            Assert.InRange(XTool.Rand(3), 0, 2);
            Assert.InRange(XTool.Randf(0.5f, 1f), 0.5f, 1f);
        }
        Assert.Equal(42, XTool.Atoi("42"));
        // A partly numeric string, or null, parses to 0 instead of throwing.
        Assert.Equal(0, XTool.Atoi("4x2"));
        Assert.Equal(0, XTool.Atoi(null));
        Assert.Equal(0f, XTool.Atof("nope"));
        Assert.Equal(0f, XTool.RayDistance(Vector3.forward, new GameObject("Eye").transform));
        Host.Assets.Register();
        Assert.NotNull(XTool.getResource<GameObject>("Cover"));
        // A missing resource throws rather than returning null.
        Assert.Throws<NullReferenceException>(() => XTool.getResource<GameObject>("Missing"));
        Assert.Throws<ArgumentNullException>(() => XTool.getResource<GameObject>((string[])null));
    }

    class Counter : ThreadWrapper
    {
        public int runs;
        public override void Run() { runs++; }
    }

    [Fact]
    public void ThreadWrapperRunsOnItsThreadAndJoinNeedsAStart()
    {
        Counter c = new Counter();
        // Join before Start throws, because no thread exists yet.
        Assert.Throws<NullReferenceException>(() => c.Join());
        c.Start();
        c.Join();
        Assert.Equal(1, c.runs);
    }

    class Destroyer : IDestroyer
    {
        public int calls;
        public void Destroy() { calls++; }
    }

    [Fact]
    public void ChunkedStreamJoinsChunksAndClosesThroughItsDestroyer()
    {
        // Each chunk is a hex size line, the data and a CRLF, and the 0 chunk ends the stream, so
        // 5 + 7 = 12 payload bytes.
        byte[] wire = Encoding.ASCII.GetBytes("5\r\nhello\r\n7\r\n, world\r\n0\r\n\r\n");
        Destroyer d = new Destroyer();
        ChunkedStream s = new ChunkedStream(new MemoryStream(wire), d);
        byte[] buf = new byte[32];
        int n = s.Read(buf, 0, buf.Length);
        Assert.Equal("hello, world", Encoding.ASCII.GetString(buf, 0, n));
        Assert.Equal(0, s.Read(buf, 0, buf.Length));
        // Position counts decoded payload bytes, not wire bytes.
        Assert.Equal(12, s.Position);
        Assert.Throws<NotSupportedException>(() => s.Write(buf, 0, 1));
        s.Close();
        // Close calls the destroyer exactly once.
        Assert.Equal(1, d.calls);

        Assert.Equal("hello, world", new StreamReader(new ChunkedStream(new MemoryStream(wire), d)).ReadToEnd());

        ChunkedStream bytes = new ChunkedStream(new MemoryStream(wire), d);
        string read = "";
        // ReadByte walks the same chunks one byte at a time and returns -1 after the last one.
        for (int b; (b = bytes.ReadByte()) >= 0; ) read += (char)b;
        Assert.Equal("hello, world", read);
        Assert.Equal(-1, bytes.ReadByte());
    }

    [Fact]
    public void ClipboardHelperUsesTheEnginesCopyBuffer()
    {
        ClipboardHelper.clipBoard = "copied";
        Assert.Equal("copied", ClipboardHelper.clipBoard);
    }
}
