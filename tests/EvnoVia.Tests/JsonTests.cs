/*
 * Checks the JSON node API from UTNotifications in one pass. It parses escaped text, numbers, a
 * nested array and object, and null. It then reads entries by key and by index, removes them, adds
 * a nested path, and round-trips the result through ToString.
 */
using UTNotifications;
using Xunit;

namespace EvnoVia.Tests
{
    public class JsonTests : GameTest
    {
        [Fact]
        public void ParsesReadsRemovesAndWritesBack()
        {
            var root = JSON.Parse("{\"text\": \"say \\\"hi\\\"\\n\", \"list\": [1, 2.5, {\"on\": true}], \"none\": null, \"gone\": 3}");
            Assert.Equal("say \"hi\"\n", root["text"].Value);
            Assert.Equal("2.5", root["list"][1].Value);
            Assert.Equal("true", root[1][2]["on"].ToString());
            // The object has four entries, at indexes 0 to 3, so index 4 yields null instead of
            // throwing.
            Assert.Null(root[4]);
            Assert.Equal("3", root.Remove("gone").Value);
            // Removing a key that is already gone finds nothing and returns null.
            Assert.Null(root.Remove("gone"));
            // Indexing the missing "added" key lets the assignment create its nested object. With
            // "gone" removed, the count is text, list, none and added, which makes 4.
            root["added"]["key"] = new JSONData("v");
            Assert.Equal(4, root.Count);
            var back = JSON.Parse(root.ToString());
            Assert.Equal(root.ToString(), back.ToString());
            Assert.Equal("say \"hi\"\n", back["text"].Value);
            Assert.Equal("v", back["added"]["key"].Value);
            Assert.Equal(3, back["list"].Count);
            Assert.Equal("null", back["none"].ToString());
            var none = back["none"];
            // Removing by node reference returns that same node and leaves 3 entries.
            Assert.Same(none, back.Remove(none));
            Assert.Equal(3, back.Count);
        }
    }
}
