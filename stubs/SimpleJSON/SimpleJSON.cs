// Stands in for SimpleJSON (Bunny83, MIT): JSON.Parse and the JSONNode reads the game makes, over the in-box System.Text.Json.Nodes.
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    public static class JSON
    {
        static readonly JsonDocumentOptions Options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Wrap(JsonNode.Parse(aJSON.TrimStart('\uFEFF'), null, Options));
        }
    }

    // A missing key gives an empty node: its Value is "" and it reads as an empty array.
    public class JSONNode
    {
        internal readonly JsonNode _node;
        internal JSONNode(JsonNode node) { _node = node; }
        internal static JSONNode Wrap(JsonNode node) { return node is JsonArray a ? new JSONArray(a) : new JSONNode(node); }

        public JSONNode this[string aKey] { get { return Wrap(_node is JsonObject o && o.TryGetPropertyValue(aKey, out JsonNode v) ? v : null); } }

        public string Value
        {
            get
            {
                if (!(_node is JsonValue v)) return "";
                return v.GetValueKind() == JsonValueKind.String ? v.GetValue<string>() : v.ToJsonString();
            }
        }

        public JSONArray AsArray { get { return this as JSONArray ?? new JSONArray(new JsonArray()); } }
    }

    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        internal JSONArray(JsonArray array) : base(array) { }

        public IEnumerator<JSONNode> GetEnumerator()
        {
            foreach (JsonNode item in (JsonArray)_node) yield return Wrap(item);
        }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
