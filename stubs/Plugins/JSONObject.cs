// Stand-in for the JSONObject class (Unity JSON library): read-only access to parsed JSON (parsing by Newtonsoft.Json).
using Newtonsoft.Json.Linq;

public class JSONObject
{
    readonly JToken token;

    JSONObject(JToken token) { this.token = token; }

    public static JSONObject Create(string json) => new JSONObject(MiniJSON.Parse(json));

    public JSONObject this[string key] => token is JObject o && o.TryGetValue(key, out var v) ? new JSONObject(v) : null;

    public JSONObject this[int index] => new JSONObject(token[index]);

    public int Count => token is JContainer c ? c.Count : 0;

    public string str => token.Type == JTokenType.String ? (string)token : null;

    public long i => (long)token;

    public float f => (float)token;
}
