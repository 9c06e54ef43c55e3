// Stand-in for the SimpleJSON library's JSONNode: Parse hands the text to System.Text.Json.
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public class JSONNode
    {
        readonly JsonNode node;
        JSONNode(JsonNode node) { this.node = node; }

        public static JSONNode Parse(string aJSON) { return new JSONNode(JsonNode.Parse(aJSON)); }

        public override string ToString() { return node == null ? "null" : node.ToJsonString(); }
    }
}
