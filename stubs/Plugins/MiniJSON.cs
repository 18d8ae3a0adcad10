// Stand-in for MiniJSON: JSON text <-> Hashtable / ArrayList / string / double / bool / null (parsing by Newtonsoft.Json).
using System.Collections;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class MiniJSON
{
    internal static JToken Parse(string json) =>
        JToken.ReadFrom(new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None });

    public static object jsonDecode(string json)
    {
        try { return ToObject(Parse(json)); }
        catch (JsonException) { return null; }
    }

    public static string jsonEncode(object json) => JsonConvert.SerializeObject(json, new WholeNumbers());

    class WholeNumbers : JsonConverter<double>
    {
        public override bool CanRead => false;
        public override double ReadJson(JsonReader reader, System.Type type, double value, bool has, JsonSerializer s) => value;
        public override void WriteJson(JsonWriter writer, double value, JsonSerializer s)
        {
            if (value == System.Math.Floor(value) && System.Math.Abs(value) < 1e15) writer.WriteValue((long)value);
            else writer.WriteValue(value);
        }
    }

    static object ToObject(JToken token)
    {
        switch (token.Type)
        {
            case JTokenType.Object:
                var table = new Hashtable();
                foreach (var p in (JObject)token) table[p.Key] = ToObject(p.Value);
                return table;
            case JTokenType.Array: return new ArrayList(token.Select(ToObject).ToList());
            case JTokenType.Integer:
            case JTokenType.Float: return (double)token;
            case JTokenType.Boolean: return (bool)token;
            case JTokenType.Null: return null;
            default: return (string)token;
        }
    }
}

public static class MiniJsonExtensions
{
    public static string toJson(this Hashtable obj) => MiniJSON.jsonEncode(obj);
}
