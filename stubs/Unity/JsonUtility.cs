// Stand-in for the Unity engine: JsonUtility with Unity's field rules, parsing handed to Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) => obj == null ? "" : Write(obj, obj.GetType(), 0).ToString(Formatting.None);

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json)) return default;
            JToken token;
            try { token = Parse(json); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
            if (token is not JObject) throw new ArgumentException("JSON must represent an object type.");
            return (T)Read(token, typeof(T), null, 0);
        }

        // Dates stay text; trailing content is an error.
        internal static JToken Parse(string json)
        {
            var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None };
            var token = JToken.ReadFrom(reader);
            if (reader.Read()) throw new JsonReaderException("Unexpected content after the end of the JSON.");
            return token;
        }

        static bool Plain(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string);

        // A [Serializable] class or struct of the game's own (object, DateTime and the like are skipped).
        static bool Nested(Type t) => (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsAbstract && !Plain(t)
            && t.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);

        static Type Element(Type t) => t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType()
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        /// <summary>
        /// Fields that reference a UnityEngine.Object are never supported, so ToJson drops them,
        /// unlike Unity, which writes them as instance IDs.
        /// </summary>
        static bool Supported(Type t) => Plain(t) || Nested(t) || Element(t) is Type e && (Plain(e) || Nested(e));

        static List<FieldInfo> Fields(Type t)
        {
            var fields = new List<FieldInfo>();
            for (; t != null && t != typeof(object); t = t.BaseType)
                fields.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsNotSerialized && Supported(f.FieldType)));
            return fields;
        }

        static object New(Type t) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)
            is ConstructorInfo c ? c.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);

        static JToken Write(object value, Type t, int depth)
        {
            if (t == typeof(string)) return (string)value ?? "";
            if (t.IsEnum) return Convert.ToInt64(value);
            if (t.IsPrimitive) return new JValue(value);
            var o = new JObject();
            if (Element(t) is Type e) return new JArray(((IEnumerable)value ?? Array.Empty<object>()).Cast<object>().Select(x => Write(x, e, depth + 1)));
            if (depth > 10) return o;
            value ??= New(t);
            foreach (var f in Fields(t)) o[f.Name] = Write(f.GetValue(value), f.FieldType, depth + 1);
            return o;
        }

        // Reads token (null when absent) into a value of type t whose present value is current.
        static object Read(JToken token, Type t, object current, int depth)
        {
            if (Element(t) is Type e)
            {
                if (token is not JArray array) return current ?? (t.IsArray ? Array.CreateInstance(e, 0) : Activator.CreateInstance(t));
                var items = array.Select(x => Read(x, e, e.IsValueType ? Activator.CreateInstance(e) : null, depth + 1)).ToArray();
                if (!t.IsArray) { var list = (IList)Activator.CreateInstance(t); foreach (var x in items) list.Add(x); return list; }
                var result = Array.CreateInstance(e, items.Length);
                items.CopyTo(result, 0);
                return result;
            }
            if (!Plain(t))
            {
                if (depth > 10) return current;
                current ??= New(t);
                foreach (var f in Fields(t)) f.SetValue(current, Read((token as JObject)?[f.Name], f.FieldType, f.GetValue(current), depth + 1));
                return current;
            }
            // A value of the wrong kind (text for a number, null) leaves the field as it was.
            if (token is not JValue v) return current;
            bool number = v.Type is JTokenType.Integer or JTokenType.Float;
            try
            {
                if (t == typeof(string)) return v.Type == JTokenType.String ? v.Value : number || v.Type == JTokenType.Boolean ? v.ToString(Formatting.None) : current;
                if (t == typeof(bool)) return v.Type == JTokenType.Boolean ? v.Value : current;
                if (!number) return current;
                return t.IsEnum ? Enum.ToObject(t, Convert.ToInt64(v.Value)) : Convert.ChangeType(v.Value, t, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is OverflowException or InvalidCastException) { return current; }
        }
    }
}
