/*
 * Parses a nested JSON object and checks lookup by key and index, decoding of an escaped quote, a
 * number read back as text, a lazy node for a missing index, and that printing and reparsing give
 * the same text.
 */
using I2.Loc.SimpleJSON;
using Xunit;

namespace Milelix.Tests
{
    public class SimpleJsonTests
    {
        [Fact]
        public void ParsedJsonReadsBackByKeyAndIndexAndPrintsBack()
        {
            var node = JSON.Parse("{\"a\": {\"b\": [1, \"x\\\"y\", true]}, \"c\": null}");

            Assert.IsType<JSONClass>(node);
            Assert.Equal(2, node.Count);
            Assert.Equal(3, node["a"]["b"].Count);
            Assert.Equal("x\"y", node["a"]["b"][1].Value);
            Assert.Equal("1", node["a"]["b"][0].Value);
            Assert.IsType<JSONLazyCreator>(node["a"]["b"][5]);
            Assert.Equal(node.ToString(), JSON.Parse(node.ToString()).ToString());
        }
    }
}
