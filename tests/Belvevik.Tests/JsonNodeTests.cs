/*
 * Fixes how JsonNode reads and writes: typed accessors on parsed values, what absent or null
 * fields give, and whether a built tree prints to text that parses back to the same values.
 */
using Newtonsoft.Json.Linq;
using Xunit;

namespace Belvevik.Tests
{
	public class JsonNodeTests
	{
		[Fact]
		public void ParsesAndReadsTypedValues()
		{
			var node = new JsonNode("{\"name\":\"keep\",\"level\":3,\"gold\":12.5,\"big\":5000000000,\"on\":true,\"none\":null,\"list\":[1,2,3],\"sub\":{\"a\":\"b\"}}");
			Assert.Equal("keep", node["name"].str);
			Assert.Equal(3, node["level"].i);
			// A JSON null read as an int gives 0 rather than throwing.
			Assert.Equal(0, node["none"].i);
			Assert.Equal(12.5, node["gold"].n);
			Assert.Equal(12.5f, node["gold"].f);
			// 5000000000 is past the int range, so it is read through the long accessor.
			Assert.Equal(5000000000L, node["big"].l);
			Assert.True(node["on"].b);
			Assert.Equal(JsonNode.Type.ARRAY, node["list"].type);
			Assert.Equal(3, node["list"].list.Count);
			Assert.Equal(2, node["list"][1].i);
			Assert.Equal("b", node["sub"].GetField("a").str);
			// Keys come back in the order the document lists them.
			Assert.Equal(new object[] { "name", "level", "gold", "big", "on", "none", "list", "sub" }, node.keys.ToArray());
		}

		[Fact]
		public void MissingFieldsGiveNullOrFalse()
		{
			var node = new JsonNode("{\"present\":null}");
			Assert.Null(node["absent"]);
			Assert.Null(node.GetField(""));
			Assert.Null(new JsonNode(JTokenType.Array).GetField("x"));
			Assert.True(node.HasField("present"));
			// A key present with a null value counts for HasField but not for HasFieldValue.
			Assert.False(node.HasFieldValue("present"));
			Assert.False(node.HasField("absent"));
		}

		[Fact]
		public void BuildsAndPrintsAndSeesAddedItems()
		{
			var root = JsonNode.obj;
			var items = JsonNode.arr;
			Assert.Empty(items.list);
			// Items added after the array is created show up in list.
			items.Add(new JsonNode("{\"id\":1}"));
			Assert.Single(items.list);
			root.AddField("items", items);
			root.AddField("count", 1);
			var text = root.print();
			var back = new JsonNode(text);
			Assert.Equal(1, back["count"].i);
			Assert.Equal(1, back["items"][0]["id"].i);
			// print and ToString give the same text.
			Assert.Equal(text, root.ToString());
		}
	}
}
