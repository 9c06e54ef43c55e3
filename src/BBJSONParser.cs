// JSON writer for the support payload (Hashtable, ArrayList, lists and strings).
public static class BBJSONParser {
    public static string JsonEncode (object value) {
        return GenericsJSONParser.JsonEncode(value);
    }
}
