/*
 * Round-trips a JSON document through the foundation's node reader and writer. The sample mixes
 * non-ASCII text, escaped quotes and newlines, numbers, a nested array of objects and an empty
 * string. The written text must read back the same, reach a fixed point, and stay standard JSON.
 * Reading from UTF-8 bytes must match reading the string, and malformed input must throw
 * JsonException with the reader's message.
 */
using System.Globalization;
using System.IO;
using System.Text;
using PrineFen.Foundation;
using PrineFen.Foundation.Serialization;
using Xunit;

public class JsonTests
{
    private const string Document = "{\"name\":\"Ritzy Rubý €\",\"lines\":5,\"rate\":0.5,\"on\":true,\"bets\":[50,100],"
        + "\"wheel\":{\"stops\":[{\"payout\":2},{\"payout\":25}]},\"quote\":\"say \\\"hi\\\"\\n\",\"tags\":[\"\",\"x\"]}";

    /// <summary>
    /// Shared by every reading test; the path wheel/stops reaches the array inside the nested
    /// object, and index 1 is its second stop, with payout 25.
    /// </summary>
    private static void AssertReadsDocument(IDataNode node)
    {
        IDataNodeAttributes a = node.Attributes;
        Assert.Equal(("Ritzy Rubý €", 5, 0.5f, true, "say \"hi\"\n"), (a.GetString("name", null), a.GetInt32("lines", 0), a.GetSingle("rate", 0f), a.GetBoolean("on", false), a.GetString("quote", null)));
        Assert.Equal(new long[] { 50, 100 }, a.GetInt64Array("bets", 0));
        Assert.Equal(25, node.GetNodeByPath("wheel/stops")[1].Attributes.GetInt32("payout", 0));
        Assert.Equal(new[] { "", "x" }, a.GetStringArray("tags", null));
    }

    [Fact]
    public void DocumentWrittenBackReadsTheSame()
    {
        IDataNode node = Json.DeserializeNode(Document);
        AssertReadsDocument(node);

        string written = Json.SerializeNode(node);
        AssertReadsDocument(Json.DeserializeNode(written));
        // Writing a reread document again must give identical text, so serialization is stable
        // after one pass.
        Assert.Equal(written, Json.SerializeNode(Json.DeserializeNode(written)));
        // Standard JSON, also for a number set as a float through a writer of a decimal-comma culture.
        Assert.True(System.Text.Json.JsonDocument.Parse(written).RootElement.GetProperty("on").GetBoolean());
        // SetSingle stores the float again, and writing through a de-DE writer must still give 0.5
        // with a point, not 0,5.
        node.Attributes.SetSingle("rate", 0.5f);
        var german = new StringWriter(new CultureInfo("de-DE"));
        Json.SerializeNode(node, german);
        Assert.Equal(written, german.ToString());
    }

    [Fact]
    public void ReadOnlyArrayFindsAnItemAfterANullElement()
    {
        // The null at index 0 must not stop or break the search before it reaches the match.
        Assert.True(new ReadOnlyArray<string>(new[] { null, "a" }).Contains("a"));
    }

    [Fact]
    public void SameTextFromUtf8BytesGivesTheSameNodes()
    {
        IDataNode node = Json.DeserializeNode(Encoding.UTF8.GetBytes(Document));

        AssertReadsDocument(node);
        Assert.Equal(Json.SerializeNode(Json.DeserializeNode(Document)), Json.SerializeNode(node));
    }

    [Fact]
    public void MalformedDocumentFailsAsTheReaderReports()
    {
        // One closing brace too many and an unterminated string each fail with their own message.
        Assert.Equal("Too many closing brackets", Assert.Throws<JsonException>(() => Json.DeserializeNode("{\"a\":1}}")).Message);
        Assert.Equal("Quotation marks seem to be messed up", Assert.Throws<JsonException>(() => Json.DeserializeNode("{\"a\":\"open}")).Message);
    }
}
