/*
 * Adds a key test to SimpleJSON nodes: a key counts as present when indexing the node by it gives
 * a non-null result.
 */
using SimpleJSON;

namespace DrasaNia
{
    public static class JSONNodeExtensions
    {
        public static bool ContainsKey(this JSONNode json, string key)
        {
            return json[key] != null;
        }
    }
}
