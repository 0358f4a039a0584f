/*
 * Round-trips GFPacket through Serialize and then Deserialize or Receive. The wire form is a
 * packet-kind character, two 16-digit hex serial fields, a five-digit length at offset 33, and the
 * body from offset 38. Body flags decide which single key wraps the JSON.
 */
using System.IO;
using System.Text;
using TORLATIA.Net.CSGFNet;
using TORLATIA.Net.JsonBase;
using Xunit;

public class PacketTests
{
    static JsonObject Body()
    {
        JsonObject j = new JsonObject();
        j.Put("userId", "survivor");
        j.Put("n", 7);
        return j;
    }

    [Fact]
    public void PacketsRoundTripPlainZippedEncryptedAndBoth()
    {
        foreach (var (enc, zip) in new[] { (false, false), (false, true), (true, false), (true, true) })
        {
            // The last constructor flag is set only when both encryption and zip are on, matching
            // the encZipStr case below.
            GFPacket sent = new GFPacket('R', 0x1234, 9, Body(), enc, false, zip, enc && zip);
            byte[] wire = sent.Serialize();
            // pser 0x1234 fills the first 16-digit field and rser 9 fills the second.
            Assert.Equal("R00000000000012340000000000000009", Encoding.ASCII.GetString(wire, 0, 33));
            string body = Encoding.UTF8.GetString(wire, 38, wire.Length - 38);
            // A plain body keeps userId at the top level. Otherwise the JSON is hidden under one
            // wrapper key chosen by the flags.
            string key = enc && zip ? "encZipStr" : enc ? "encStr" : zip ? "zipStr" : "userId";
            Assert.NotNull(((JsonObject)Json.Parse(body)).Get(key));

            GFPacket got = GFPacket.Receive(new MemoryStream(wire), 1000, null, enc, false, zip, enc && zip);
            Assert.Equal('R', got.GetPkind());
            Assert.Equal(0x1234, got.GetPser());
            Assert.Equal(9, got.GetRser());
            Assert.Equal("survivor", ((JsonObject)got.GetJsn()).GetString("userId"));
        }
    }

    [Fact]
    public void SessionKeyShareTheSerialField()
    {
        GFPacket sent = new GFPacket('E', 5, 0, Body(), false, false, false, false, 0xABCD);
        byte[] wire = sent.Serialize();
        // With a session key, the first 16-digit field splits into eight digits of key (0000ABCD)
        // and eight of pser (00000005).
        Assert.Equal("E0000ABCD00000005", Encoding.ASCII.GetString(wire, 0, 17));
        // The last flag selects the split layout, so the session key and pser are read back
        // separately.
        GFPacket got = GFPacket.Deserialize(wire, false, false, false, false, false, true);
        Assert.Equal(0xABCD, got.GetSessKey());
        Assert.Equal(5, got.GetPser());
        Assert.Equal(7, ((JsonObject)got.GetJsn()).GetInt("n"));
    }

    [Fact]
    public void EmptyTruncatedAndBrokenPacketsAreHandled()
    {
        // A keep-alive packet with no body deserializes to a null JSON body, even with encryption
        // and zip flags on.
        GFPacket keepAlive = GFPacket.Deserialize(new GFPacket('H', 1, 0, null, true, false, true, true).Serialize(), false, true, false, true, true, false);
        Assert.Null(keepAlive.GetJsn());

        byte[] wire = new GFPacket('S', 1, 0, Body(), false, false, false, false).Serialize();
        // Dropping 3 bytes leaves the body shorter than the header's length. Both Deserialize and
        // a stream Receive must throw.
        byte[] cut = new byte[wire.Length - 3];
        System.Array.Copy(wire, cut, cut.Length);
        Assert.Throws<GFNetException>(() => GFPacket.Deserialize(cut, false, false, false, false, false, false));
        Assert.Throws<GFNetException>(() => GFPacket.Receive(new MemoryStream(cut), 1000, null, false, false, false, false));

        GFPacket wrongKey = new GFPacket('S', 1, 0, Body(), true, false, false, false);
        byte[] tampered = wrongKey.Serialize();
        // Byte 16 is the last digit of the first serial field, changing it from 1 to 2. Receiving
        // the encrypted packet then throws, so reading the body depends on that field.
        tampered[16] = (byte)'2';
        Assert.Throws<GFNetException>(() => GFPacket.Receive(new MemoryStream(tampered), 1000, null, true, false, false, false));
    }
}
