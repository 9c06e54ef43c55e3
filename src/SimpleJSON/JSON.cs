/*
 * Gives a static Parse that passes the string to JSONNode.Parse.
 */
namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }
}
