// Stands in for the Socket.IO asset's JSONObject: a plain JSON tree, read and written with System.Text.Json.
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    public Type type = Type.NULL;
    public List<JSONObject> list = new List<JSONObject>(); // values of an array or an object
    public List<string> keys = new List<string>();         // an object's keys, in step with list
    public string str;
    public double n;
    public bool b;

    public JSONObject() { }

    public JSONObject(Dictionary<string, string> dic)
    {
        type = Type.OBJECT;
        foreach (KeyValuePair<string, string> kv in dic)
        {
            keys.Add(kv.Key);
            list.Add(StringObject(kv.Value));
        }
    }

    public static JSONObject StringObject(string val) { return new JSONObject { type = Type.STRING, str = val }; }

    public static JSONObject Create(string json)
    {
        using (JsonDocument doc = JsonDocument.Parse(json))
        {
            return From(doc.RootElement);
        }
    }

    static JSONObject From(JsonElement e)
    {
        JSONObject o = new JSONObject();
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                o.type = Type.OBJECT;
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    o.keys.Add(p.Name);
                    o.list.Add(From(p.Value));
                }
                break;
            case JsonValueKind.Array:
                o.type = Type.ARRAY;
                foreach (JsonElement c in e.EnumerateArray()) o.list.Add(From(c));
                break;
            case JsonValueKind.String: o.type = Type.STRING; o.str = e.GetString(); break;
            case JsonValueKind.Number: o.type = Type.NUMBER; o.n = e.GetDouble(); break;
            case JsonValueKind.True:
            case JsonValueKind.False: o.type = Type.BOOL; o.b = e.GetBoolean(); break;
        }
        return o;
    }

    public int Count { get { return list.Count; } }

    public JSONObject GetField(string name)
    {
        int i = type == Type.OBJECT ? keys.IndexOf(name) : -1;
        return i < 0 ? null : list[i];
    }

    public JSONObject this[string name] { get { return GetField(name); } }

    public override string ToString()
    {
        using (MemoryStream ms = new MemoryStream())
        {
            using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                Write(w);
            }
            return System.Text.Encoding.UTF8.GetString(ms.ToArray());
        }
    }

    void Write(Utf8JsonWriter w)
    {
        switch (type)
        {
            case Type.OBJECT:
                w.WriteStartObject();
                for (int i = 0; i < list.Count; i++)
                {
                    w.WritePropertyName(keys[i]);
                    list[i].Write(w);
                }
                w.WriteEndObject();
                break;
            case Type.ARRAY:
                w.WriteStartArray();
                foreach (JSONObject c in list) c.Write(w);
                w.WriteEndArray();
                break;
            case Type.STRING: w.WriteStringValue(str); break;
            case Type.NUMBER: w.WriteNumberValue(n); break;
            case Type.BOOL: w.WriteBooleanValue(b); break;
            default: w.WriteNullValue(); break;
        }
    }
}
