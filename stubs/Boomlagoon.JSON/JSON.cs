// Stand-in for Boomlagoon's JSON classes (Boomlagoon.JSON): JSONObject, JSONArray and JSONValue
// with the members the rewards data calls. Parsing is handed on to System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace Boomlagoon.JSON
{
    public class JSONValue
    {
        private object _value;

        public JSONValue(object value)
        {
            _value = value;
        }

        public string Str
        {
            get { return _value as string; }
        }

        public double Number
        {
            get { return _value is double ? (double)_value : 0; }
        }

        public JSONObject Obj
        {
            get { return _value as JSONObject; }
        }

        public JSONArray Array
        {
            get { return _value as JSONArray; }
            set { _value = value; }
        }

        public static implicit operator JSONValue(string value)
        {
            return new JSONValue(value ?? string.Empty);
        }

        public static implicit operator JSONValue(double value)
        {
            return new JSONValue(value);
        }

        public static implicit operator JSONValue(bool value)
        {
            return new JSONValue(value);
        }

        public static implicit operator JSONValue(JSONObject value)
        {
            return new JSONValue(value);
        }

        public static implicit operator JSONValue(JSONArray value)
        {
            return new JSONValue(value);
        }

        internal static JSONValue From(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JSONObject();
                    foreach (var property in element.EnumerateObject())
                    {
                        obj.Add(property.Name, From(property.Value));
                    }
                    return obj;
                case JsonValueKind.Array:
                    var array = new JSONArray();
                    foreach (var item in element.EnumerateArray())
                    {
                        array.Add(From(item));
                    }
                    return array;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    return element.GetDouble();
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return element.GetBoolean();
                default:
                    return new JSONValue(null);
            }
        }

        public override string ToString()
        {
            if (_value is string)
            {
                return JsonSerializer.Serialize((string)_value);
            }
            if (_value is double)
            {
                return ((double)_value).ToString("R", CultureInfo.InvariantCulture);
            }
            if (_value is bool)
            {
                return (bool)_value ? "true" : "false";
            }
            return _value == null ? "null" : _value.ToString();
        }
    }

    public class JSONObject : IEnumerable<KeyValuePair<string, JSONValue>>
    {
        private readonly List<KeyValuePair<string, JSONValue>> _values = new List<KeyValuePair<string, JSONValue>>();

        public JSONValue this[string key]
        {
            get
            {
                foreach (var pair in _values)
                {
                    if (pair.Key == key)
                    {
                        return pair.Value;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Duplicate keys are kept in order, and the indexer returns the first one. Boomlagoon's
        /// JSONObject stores values by key, so a later Add replaces the earlier value there.
        /// </summary>
        public void Add(string key, JSONValue value)
        {
            _values.Add(new KeyValuePair<string, JSONValue>(key, value));
        }

        public static JSONObject Parse(string text)
        {
            try
            {
                using (var document = JsonDocument.Parse(text))
                {
                    return JSONValue.From(document.RootElement).Obj;
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public IEnumerator<KeyValuePair<string, JSONValue>> GetEnumerator()
        {
            return _values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            return "{" + string.Join(",", _values.Select(p => JsonSerializer.Serialize(p.Key) + ":" + p.Value).ToArray()) + "}";
        }
    }

    public class JSONArray : IEnumerable<JSONValue>
    {
        private readonly List<JSONValue> _values = new List<JSONValue>();

        public JSONValue this[int index]
        {
            get { return _values[index]; }
        }

        public void Add(JSONValue value)
        {
            _values.Add(value);
        }

        public static JSONArray Parse(string text)
        {
            try
            {
                using (var document = JsonDocument.Parse(text))
                {
                    return JSONValue.From(document.RootElement).Array;
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public IEnumerator<JSONValue> GetEnumerator()
        {
            return _values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public override string ToString()
        {
            return "[" + string.Join(",", _values.Select(v => v.ToString()).ToArray()) + "]";
        }
    }
}
