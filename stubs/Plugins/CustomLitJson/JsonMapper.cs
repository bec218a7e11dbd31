// Stands in for the game's JSON library (CustomLitJson): parsing and writing by the LitJson package, mapping to types by reflection.
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;

namespace CustomLitJson
{
    public class JsonMapper
    {
        public static JsonMapper Instance { get; } = new JsonMapper();

        static JsonMapper()
        {
            LitJson.JsonMapper.RegisterExporter<JsonData>((j, w) => j.d.ToJson(w));
        }

        public JsonData ToObject(string json) { return JsonData.Wrap(Parse(json)); }
        public T ToObject<T>(string json) { return (T)Map(typeof(T), Parse(json)); }
        public string ToJson(object obj) { return Write(obj); }

        // LitJson reads and writes only objects and arrays at the top: a value travels inside a one-element array.
        internal static LitJson.JsonData Parse(string json)
        {
            return LitJson.JsonMapper.ToObject("[" + json + "]")[0];
        }

        internal static string Write(object obj)
        {
            string s = LitJson.JsonMapper.ToJson(new object[] { obj });
            return s.Substring(1, s.Length - 2);
        }

        // Public fields and settable properties by name; unknown members are skipped; JSON null gives null/default.
        internal static object Map(Type t, LitJson.JsonData d)
        {
            if (d == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(JsonData) || t == typeof(object)) return new JsonData(d);
            if (d.IsArray)
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                IList list = t.IsArray ? Array.CreateInstance(et, d.Count) : (IList)Activator.CreateInstance(t);
                for (int i = 0; i < d.Count; i++)
                {
                    if (t.IsArray) list[i] = Map(et, d[i]);
                    else list.Add(Map(et, d[i]));
                }
                return list;
            }
            if (d.IsObject)
            {
                object o = Activator.CreateInstance(t);
                IDictionary dict = o as IDictionary;
                Type[] ga = dict != null ? t.GetGenericArguments() : null;
                foreach (string k in d.Keys)
                {
                    if (dict != null)
                    {
                        dict[Convert.ChangeType(k, ga[0], CultureInfo.InvariantCulture)] = Map(ga[1], d[k]);
                        continue;
                    }
                    FieldInfo f = t.GetField(k, BindingFlags.Public | BindingFlags.Instance);
                    PropertyInfo p = f == null ? t.GetProperty(k, BindingFlags.Public | BindingFlags.Instance) : null;
                    if (f != null) f.SetValue(o, Map(f.FieldType, d[k]));
                    else if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0) p.SetValue(o, Map(p.PropertyType, d[k]));
                }
                return o;
            }
            object v = new JsonData(d).Value;
            Type u = Nullable.GetUnderlyingType(t) ?? t;
            if (u.IsEnum) return v is string s ? Enum.Parse(u, s) : Enum.ToObject(u, Convert.ToInt64(v));
            return Convert.ChangeType(v, u, CultureInfo.InvariantCulture);
        }
    }

    public static class JsonMapperHelper
    {
        public static T ToObject<T>(string json) { return JsonMapper.Instance.ToObject<T>(json); }
    }
}

public static class JsonUtil
{
    public static object JsonDataToObject(Type type, CustomLitJson.JsonData jsonData)
    {
        return CustomLitJson.JsonMapper.Map(type, jsonData == null ? null : jsonData.d);
    }
}
