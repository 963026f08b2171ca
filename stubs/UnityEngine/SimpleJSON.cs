// Stand-in for SimpleJSON's JSONNode: Parse and the readers, handing on to System.Text.Json.Nodes.
using System.Text.Json.Nodes;

namespace SimpleJSON
{
	public class JSONNode
	{
		readonly JsonNode node;

		JSONNode(JsonNode node)
		{
			this.node = node;
		}

		public static JSONNode Parse(string aJSON) { return new JSONNode(JsonNode.Parse(aJSON)); }

		public JSONNode this[string aKey] { get { return new JSONNode(node?[aKey]); } }
		public JSONNode this[int aIndex] { get { return new JSONNode(node?[aIndex]); } }
		/// <summary>
		/// An object or array gives its JSON text here, while in SimpleJSON its Value is empty.
		/// </summary>
		public string Value { get { return node is JsonValue ? node.ToString() : node?.ToJsonString() ?? ""; } }
	}
}
