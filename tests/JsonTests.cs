/*
 * Tests for the JsonBase parser and writer. They check typed getters on a parsed sample and round
 * trips through both compact and pretty output, with trees compared in a key-sorted canonical
 * form. They also cover escapes, numbers under a comma-decimal culture, deep copies, removal,
 * defaults for missing keys, and the exception thrown on malformed text.
 */
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TORLATIA.Net.JsonBase;
using Xunit;

public class JsonTests
{
    /// <summary>
    /// The sample holds each value kind: a string with a space, an integer, a fraction, a boolean,
    /// a mixed array with a nested object, and an empty object.
    /// </summary>
    const string Sample = "{\"name\": \"x y\", \"n\": 12, \"f\": 1.5, \"ok\": true, \"list\": [1, \"two\", {\"k\": \"v\"}], \"empty\": {}}";

    [Fact]
    public void ParsesSerializesAndPrettyPrintsTheSameTree()
    {
        JsonObject j = (JsonObject)Json.Parse(Sample);
        Assert.Equal("x y", j.GetString("name"));
        Assert.Equal(12, j.GetInt("n"));
        Assert.Equal(12L, j.GetLong("n"));
        Assert.Equal(1.5f, j.GetFloat("f"));
        Assert.Equal(1.5, j.GetDouble("f"));
        Assert.True(j.GetBoolean("ok"));
        JsonArray list = (JsonArray)j.Get("list");
        Assert.Equal(3, list.Size());
        Assert.Equal(1, list.GetInt(0));
        Assert.Equal("two", list.GetString(1));
        Assert.Equal("v", ((JsonObject)list.Get(2)).GetString("k"));
        Assert.Equal(0, j.Get("empty").Size());

        string flat = j.ToJsonString();
        // Parsing the output again and comparing canonical forms checks the round trip without
        // depending on key order.
        Assert.Equal(Canon(j), Canon(Json.Parse(flat)));
        string pretty = j.ToJsonStringPretty();
        Assert.Contains("\n", pretty);
        Assert.Equal(Canon(j), Canon(Json.Parse(pretty)));
    }

    // Object keys come out in hash order, so trees are compared with their keys sorted.
    static string Canon(Json j)
    {
        if (j is JsonArray a) return "[" + string.Join(",", Enumerable.Range(0, a.Size()).Select(i => Canon(a.Get(i)))) + "]";
        if (!(j is JsonObject o)) return j.ToJsonString();
        // The keys come from JsonObject's private Hashtable field "data" through reflection, so
        // renaming that field breaks this helper.
        var keys = ((Hashtable)typeof(JsonObject).GetField("data", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o)).Keys.Cast<string>().OrderBy(k => k);
        return "{" + string.Join(",", keys.Select(k => k + ":" + Canon(o.Get(k)))) + "}";
    }

    [Fact]
    public void EscapesRoundTripAndUnicodeEscapesGiveOneCharacterEach()
    {
        Assert.Equal("A\uD55C!", ((JsonObject)Json.Parse("{\"s\":\"\\u0041\\ud55c!\"}")).GetString("s"));
        JsonObject o = new JsonObject();
        o.Put("s", "q\"t/{x}[y]\\\n\t'");
        Assert.Equal("q\"t/{x}[y]\\\n\t'", ((JsonObject)Json.Parse(o.ToJsonString())).GetString("s"));
        // Other JSON readers take the text too.
        Assert.Equal("q\"t/{x}[y]\\\n\t'", System.Text.Json.JsonDocument.Parse(o.ToJsonString()).RootElement.GetProperty("s").GetString());
    }

    [Fact]
    public void NumbersUseAPointWhateverTheCulture()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // The culture is switched to German, where the decimal separator is a comma, and restored
        // in finally.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            JsonObject o = new JsonObject();
            o.Put("d", 1.5);
            o.Put("f", 2.25f);
            // Put values appear quoted in the output, and with a point as the separator despite
            // the German culture.
            Assert.Contains("\"1.5\"", o.ToJsonString());
            Assert.Contains("\"2.25\"", o.ToJsonString());
            JsonObject read = (JsonObject)Json.Parse("{\"d\":1.5,\"f\":2.25}");
            Assert.Equal(1.5, read.GetDouble("d"));
            Assert.Equal(2.25f, read.GetFloat("f"));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void DuplicateIsDeepAndRemoveTakesTheEntryOut()
    {
        JsonObject j = (JsonObject)Json.Parse(Sample);
        JsonObject copy = (JsonObject)j.Duplicate();
        ((JsonArray)copy.Get("list")).Remove(0);
        Assert.Equal(3, ((JsonArray)j.Get("list")).Size());
        // Remove returns the removed value; its ToString keeps the JSON quotes, which are trimmed
        // here.
        Assert.Equal("x y", j.Remove("name").ToString().Trim('"'));
        Assert.Null(j.Get("name"));
        Assert.Equal("x y", copy.GetString("name"));
        j.Clear();
        Assert.Equal(0, j.Size());
    }

    [Fact]
    public void MissingKeysGiveEmptyValues()
    {
        JsonObject j = new JsonObject();
        // Missing keys give null for strings, 0 for numbers and false for booleans, without
        // throwing.
        Assert.Null(j.GetString("a"));
        Assert.Equal(0, j.GetInt("a"));
        Assert.False(j.GetBoolean("a"));
        j.Put("b", false);
        Assert.False(j.GetBoolean("b"));
    }

    /// <summary>
    /// The cases are a missing colon, an unclosed array, an unclosed object and a trailing comma.
    /// </summary>
    [Theory]
    [InlineData("{\"a\" 1}")]
    [InlineData("[1, 2")]
    [InlineData("{\"a\": 1")]
    [InlineData("{\"a\": 1,}")]
    public void BrokenTextThrowsJsonException(string text)
    {
        Assert.Throws<JsonException>(() => Json.Parse(text));
    }
}
