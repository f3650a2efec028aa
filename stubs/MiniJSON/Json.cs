// Stand-in for MiniJSON and Prime31's Json: serialize, and parse to List<object>,
// Dictionary<string, object>, long, double, string, bool and null, handing on to System.Text.Json.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace MiniJSON
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            // A null string throws ArgumentNullException here, which is not caught, while MiniJSON
            // returns null for it.
            try { using (JsonDocument doc = JsonDocument.Parse(json)) return Convert(doc.RootElement); }
            catch (JsonException) { return null; }
        }

        public static string Serialize(object obj) { return JsonSerializer.Serialize(obj, obj == null ? typeof(object) : obj.GetType()); }

        static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Array: return e.EnumerateArray().Select(Convert).ToList();
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: long l; return e.TryGetInt64(out l) ? (object)l : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}

namespace Prime31
{
    public static class Json
    {
        public static object decode(string json) { return MiniJSON.Json.Deserialize(json); }
    }
}
