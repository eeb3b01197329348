using System.Text;
using PrineFen.Foundation.Serialization;
using Xunit;

public class JsonTests
{
    private const string Document = "{\"name\":\"Ritzy Rubý €\",\"lines\":5,\"rate\":0.5,\"on\":true,\"bets\":[50,100],"
        + "\"wheel\":{\"stops\":[{\"payout\":2},{\"payout\":25}]},\"quote\":\"say \\\"hi\\\"\\n\"}";

    private static void AssertReadsDocument(IDataNode node)
    {
        IDataNodeAttributes a = node.Attributes;
        Assert.Equal(("Ritzy Rubý €", 5, 0.5f, true, "say \"hi\"\n"), (a.GetString("name", null), a.GetInt32("lines", 0), a.GetSingle("rate", 0f), a.GetBoolean("on", false), a.GetString("quote", null)));
        Assert.Equal(new long[] { 50, 100 }, a.GetInt64Array("bets", 0));
        Assert.Equal(25, node.GetNodeByPath("wheel/stops")[1].Attributes.GetInt32("payout", 0));
    }

    [Fact]
    public void DocumentWrittenBackReadsTheSame()
    {
        IDataNode node = Json.DeserializeNode(Document);
        AssertReadsDocument(node);

        string written = Json.SerializeNode(node);
        AssertReadsDocument(Json.DeserializeNode(written));
        Assert.Equal(written, Json.SerializeNode(Json.DeserializeNode(written)));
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
        Assert.Equal("Too many closing brackets", Assert.Throws<JsonException>(() => Json.DeserializeNode("{\"a\":1}}")).Message);
        Assert.Equal("Quotation marks seem to be messed up", Assert.Throws<JsonException>(() => Json.DeserializeNode("{\"a\":\"open}")).Message);
    }
}
