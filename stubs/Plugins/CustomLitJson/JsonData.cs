// Stands in for the game's JSON library (CustomLitJson): a JSON value over the LitJson package's JsonData.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CustomLitJson
{
    public class JsonData
    {
        internal readonly LitJson.JsonData d;

        internal JsonData(LitJson.JsonData d) { this.d = d; }

        internal static JsonData Wrap(LitJson.JsonData d) { return d == null ? null : new JsonData(d); }

        public JsonData this[string key] { get { return Wrap(d[key]); } }
        public JsonData this[int index] { get { return Wrap(d[index]); } }
        public int Count { get { return d.Count; } }
        public ICollection<string> Keys { get { return d.Keys; } }
        public bool ContainsKey(string key) { return d.IsObject && d.ContainsKey(key); }

        public bool IsArray { get { return d.IsArray; } }
        public bool IsObject { get { return d.IsObject; } }
        public bool IsString { get { return d.IsString; } }

        // The plain value of a string, number or boolean; null for objects and arrays.
        internal object Value
        {
            get
            {
                switch (d.GetJsonType())
                {
                    case LitJson.JsonType.String: return (string)d;
                    case LitJson.JsonType.Int: return (int)d;
                    case LitJson.JsonType.Long: return (long)d;
                    case LitJson.JsonType.Double: return (double)d;
                    case LitJson.JsonType.Boolean: return (bool)d;
                    default: return null;
                }
            }
        }

        public static explicit operator int(JsonData j) { return Convert.ToInt32(j.Value, CultureInfo.InvariantCulture); }
        public static explicit operator long(JsonData j) { return Convert.ToInt64(j.Value, CultureInfo.InvariantCulture); }

        public int TryGet(string key, int defaultValue)
        {
            return ContainsKey(key) && d[key] != null ? (int)this[key] : defaultValue;
        }

        public string TryGet(string key, string defaultValue)
        {
            return ContainsKey(key) && d[key] != null ? this[key].ToString() : defaultValue;
        }

        public string ToJson() { return JsonMapper.Write(d); }

        // A string gives its text; anything else its JSON.
        public override string ToString() { return d.IsString ? (string)d : ToJson(); }
    }
}
