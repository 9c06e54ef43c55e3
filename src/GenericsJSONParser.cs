/*
 * Converts between JSON text and plain objects. Decoding maps objects to Dictionary<string,
 * object>, arrays to List<object>, every number to double, and any parse failure to null. Encoding
 * walks dictionaries, enumerables, numbers and strings recursively and escapes strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

// JSON both ways: objects decode to Dictionary<string, object>, arrays to List<object>, numbers to double.
public static class GenericsJSONParser {
    public static object JsonDecode (string json) {
        if (string.IsNullOrEmpty(json)) {
            return null;
        }
        try {
            // Trailing commas and comments are accepted.
            JsonDocumentOptions options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            using (JsonDocument doc = JsonDocument.Parse(json, options)) {
                return toObject(doc.RootElement);
            }
        } catch (Exception) {
            return null;
        }
    }

    static object toObject (JsonElement element) {
        switch (element.ValueKind) {
        case JsonValueKind.Object:
            Dictionary<string, object> table = new Dictionary<string, object>();
            foreach (JsonProperty property in element.EnumerateObject()) {
                // A repeated key keeps its last value.
                table[property.Name] = toObject(property.Value);
            }
            return table;
        case JsonValueKind.Array:
            List<object> list = new List<object>();
            foreach (JsonElement item in element.EnumerateArray()) {
                list.Add(toObject(item));
            }
            return list;
        case JsonValueKind.String:
            return element.GetString();
        case JsonValueKind.Number:
            // Integers also come back as double, so 3 decodes as 3.0 and must be converted by
            // callers.
            return element.GetDouble();
        case JsonValueKind.True:
            return true;
        case JsonValueKind.False:
            return false;
        }
        return null;
    }

    public static string JsonEncode (object value) {
        StringBuilder sb = new StringBuilder();
        encode(value, sb);
        return sb.ToString();
    }

    static void encode (object value, StringBuilder sb) {
        if (value == null) {
            sb.Append("null");
        } else if (value is string || value is char || value is Enum) {
            encodeString(value.ToString(), sb);
        } else if (value is bool) {
            sb.Append((bool)value ? "true" : "false");
        } else if (value is IDictionary) {
            IDictionary table = (IDictionary)value;
            sb.Append('{');
            bool first = true;
            foreach (DictionaryEntry entry in table) {
                if (!first) {
                    sb.Append(',');
                }
                first = false;
                // Keys are stringified with the invariant culture, so a key of 5 becomes "5".
                encodeString(Convert.ToString(entry.Key, CultureInfo.InvariantCulture), sb);
                sb.Append(':');
                encode(entry.Value, sb);
            }
            sb.Append('}');
        } else if (value is IEnumerable) {
            sb.Append('[');
            bool first = true;
            foreach (object item in (IEnumerable)value) {
                if (!first) {
                    sb.Append(',');
                }
                first = false;
                encode(item, sb);
            }
            sb.Append(']');
        } else if (value is double || value is float || value is decimal) {
            double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            // NaN and infinities have no JSON form, so they are written as null.
            if (double.IsNaN(number) || double.IsInfinity(number)) {
                sb.Append("null");
            } else {
                // The "R" format round-trips, so decoding the text gives the same double back.
                sb.Append(number.ToString("R", CultureInfo.InvariantCulture));
            }
        } else if (value is IConvertible && !(value is DateTime)) {
            sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
        } else {
            encodeString(Convert.ToString(value, CultureInfo.InvariantCulture), sb);
        }
    }

    static void encodeString (string text, StringBuilder sb) {
        sb.Append('"');
        foreach (char c in text) {
            switch (c) {
            case '"': sb.Append("\\\""); break;
            case '\\': sb.Append("\\\\"); break;
            case '\b': sb.Append("\\b"); break;
            case '\f': sb.Append("\\f"); break;
            case '\n': sb.Append("\\n"); break;
            case '\r': sb.Append("\\r"); break;
            case '\t': sb.Append("\\t"); break;
            default:
                if (c < ' ') {
                    sb.Append("\\u").Append(((int)c).ToString("x4"));
                } else {
                    sb.Append(c);
                }
                break;
            }
        }
        sb.Append('"');
    }
}
