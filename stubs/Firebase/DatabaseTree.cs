// Stand-in for the Firebase Realtime Database server (a game's server, not rebuilt): one JSON tree
// kept in firebase-database.json in the data folder, Firebase's value and ordering rules, and the
// listeners, whose events are posted to the main thread after each write.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Firebase.Database
{
    /// <summary>
    /// There is no ChildMoved kind, so moving a child's place in a query's order raises nothing
    /// here, unlike the SDK, whose Query also has a ChildMoved event.
    /// </summary>
    internal enum Listen
    {
        Value,
        ChildAdded,
        ChildChanged,
        ChildRemoved
    }

    internal static class Tree
    {
        sealed class Listener
        {
            public Query query;
            public Listen kind;
            public Delegate handler;
            public bool active = true;
            public string value;
            public List<KeyValuePair<string, string>> children;
        }

        const string PushChars = "-0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ_abcdefghijklmnopqrstuvwxyz";

        static readonly object gate = new object();
        static readonly List<Listener> listeners = new List<Listener>();
        static readonly System.Random random = new System.Random();
        static readonly int[] pushRandom = new int[12];
        static long lastPushTime;
        static JToken root;
        static int run;

        static string FilePath
        {
            get { return Path.Combine(Engine.DataPath, "firebase-database.json"); }
        }

        /// <summary>Loads the tree on first use and again for a new run, dropping the old run's listeners.</summary>
        static void Ensure()
        {
            int current = Run.Current;
            if (run == current)
                return;
            run = current;
            foreach (Listener l in listeners)
                l.active = false;
            listeners.Clear();
            // The data lives in a local file and is reloaded whenever the run changes; the real
            // service keeps it on the server, where it outlives any client.
            root = File.Exists(FilePath) ? Normalize(Parse(File.ReadAllText(FilePath))) : null;
        }

        static void Save()
        {
            Directory.CreateDirectory(Engine.DataPath);
            File.WriteAllText(FilePath, root == null ? "{}" : root.ToString(Formatting.None));
        }

        // ---- paths ----

        internal static string[] Split(string path)
        {
            return (path ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        }

        internal static string[] Join(string[] path, string more)
        {
            return path.Concat(Split(more)).ToArray();
        }

        static bool Related(string[] a, string[] b)
        {
            int n = Math.Min(a.Length, b.Length);
            for (int i = 0; i < n; i++)
            {
                if (a[i] != b[i])
                    return false;
            }
            return true;
        }

        // ---- values ----

        internal static JToken Parse(string json)
        {
            using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
            {
                reader.DateParseHandling = DateParseHandling.None;
                reader.FloatParseHandling = FloatParseHandling.Double;
                return JToken.ReadFrom(reader);
            }
        }

        /// <summary>Firebase's form of a value: no nulls or empty objects, arrays as objects keyed 0, 1..., whole numbers as long.</summary>
        internal static JToken Normalize(JToken token)
        {
            if (token == null)
                return null;
            switch (token.Type)
            {
                case JTokenType.Object:
                    JObject obj = (JObject)token;
                    // The timestamp placeholder becomes this machine's clock at write time; the
                    // real service fills in the server's time.
                    if (obj.Count == 1 && (string)obj[".sv"] == "timestamp")
                        return new JValue(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds());
                    JObject result = new JObject();
                    foreach (JProperty p in obj.Properties())
                    {
                        JToken child = Normalize(p.Value);
                        if (child != null)
                            result[p.Name] = child;
                    }
                    return result.Count == 0 ? null : result;
                case JTokenType.Array:
                    JObject items = new JObject();
                    JArray array = (JArray)token;
                    for (int i = 0; i < array.Count; i++)
                    {
                        JToken child = Normalize(array[i]);
                        if (child != null)
                            items[i.ToString(CultureInfo.InvariantCulture)] = child;
                    }
                    return items.Count == 0 ? null : items;
                case JTokenType.Null:
                case JTokenType.Undefined:
                    return null;
                case JTokenType.Integer:
                    return new JValue(Convert.ToInt64(((JValue)token).Value, CultureInfo.InvariantCulture));
                case JTokenType.Float:
                    return Number(Convert.ToDouble(((JValue)token).Value, CultureInfo.InvariantCulture));
                case JTokenType.Boolean:
                    return new JValue((bool)token);
                default:
                    return new JValue(token.ToString());
            }
        }

        static JValue Number(double d)
        {
            if (Math.Floor(d) == d && Math.Abs(d) < 9.2e18)
                return new JValue((long)d);
            return new JValue(d);
        }

        /// <summary>A value the app hands over (primitives, strings, dictionaries, lists) as JSON.</summary>
        internal static JToken FromObject(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case JToken token:
                    return Normalize(token);
                case string s:
                    return new JValue(s);
                case bool b:
                    return new JValue(b);
                case char c:
                    return new JValue(c.ToString());
                case float _:
                case double _:
                case decimal _:
                    return Number(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                case sbyte _:
                case byte _:
                case short _:
                case ushort _:
                case int _:
                case uint _:
                case long _:
                case ulong _:
                case Enum _:
                    return new JValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                case IDictionary dict:
                    JObject obj = new JObject();
                    foreach (DictionaryEntry e in dict)
                    {
                        JToken child = FromObject(e.Value);
                        if (child != null)
                            obj[e.Key.ToString()] = child;
                    }
                    return obj.Count == 0 ? null : obj;
                case IEnumerable list:
                    JArray array = new JArray();
                    foreach (object item in list)
                        array.Add(FromObject(item) ?? JValue.CreateNull());
                    return Normalize(array);
                default:
                    throw new ArgumentException("Unable to encode a value of type " + value.GetType().FullName + " for the database.");
            }
        }

        /// <summary>The app's view of a value: long, double, bool, string, Dictionary or List (array-like objects), or null.</summary>
        internal static object ToValue(JToken token)
        {
            if (token == null)
                return null;
            if (token is JObject obj)
            {
                int[] indexes = ArrayIndexes(obj);
                if (indexes != null)
                {
                    List<object> list = Enumerable.Repeat<object>(null, indexes.Max() + 1).ToList();
                    foreach (JProperty p in obj.Properties())
                        list[int.Parse(p.Name, CultureInfo.InvariantCulture)] = ToValue(p.Value);
                    return list;
                }
                Dictionary<string, object> dict = new Dictionary<string, object>();
                foreach (JProperty p in obj.Properties())
                    dict[p.Name] = ToValue(p.Value);
                return dict;
            }
            switch (token.Type)
            {
                case JTokenType.Integer:
                    return (long)token;
                case JTokenType.Float:
                    return (double)token;
                case JTokenType.Boolean:
                    return (bool)token;
                default:
                    return (string)token;
            }
        }

        /// <summary>The raw JSON the app reads; array-like objects come back as arrays; null when absent.</summary>
        internal static string ToJson(JToken token)
        {
            return token == null ? null : AsArrays(token).ToString(Formatting.None);
        }

        static JToken AsArrays(JToken token)
        {
            JObject obj = token as JObject;
            if (obj == null)
                return token;
            int[] indexes = ArrayIndexes(obj);
            if (indexes != null)
            {
                JArray array = new JArray(Enumerable.Range(0, indexes.Max() + 1).Select(i => (object)JValue.CreateNull()).ToArray());
                foreach (JProperty p in obj.Properties())
                    array[int.Parse(p.Name, CultureInfo.InvariantCulture)] = AsArrays(p.Value);
                return array;
            }
            JObject result = new JObject();
            foreach (JProperty p in obj.Properties())
                result[p.Name] = AsArrays(p.Value);
            return result;
        }

        /// <summary>The keys as indexes when the object reads as an array (all small whole numbers, at least half the slots used), else null.</summary>
        static int[] ArrayIndexes(JObject obj)
        {
            List<int> indexes = new List<int>();
            foreach (JProperty p in obj.Properties())
            {
                int i;
                if (!int.TryParse(p.Name, NumberStyles.None, CultureInfo.InvariantCulture, out i) || i.ToString(CultureInfo.InvariantCulture) != p.Name)
                    return null;
                indexes.Add(i);
            }
            if (indexes.Count == 0 || indexes.Max() >= 2 * indexes.Count)
                return null;
            return indexes.ToArray();
        }

        // ---- ordering ----

        static bool IntKey(string key, out long n)
        {
            return long.TryParse(key, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out n)
                && n >= int.MinValue && n <= int.MaxValue && n.ToString(CultureInfo.InvariantCulture) == key;
        }

        /// <summary>Keys that are 32-bit integers first, by number; then the others as strings.</summary>
        internal static int CompareKeys(string a, string b)
        {
            long x, y;
            bool ax = IntKey(a, out x), by = IntKey(b, out y);
            if (ax && by)
                return x.CompareTo(y);
            if (ax != by)
                return ax ? -1 : 1;
            return string.CompareOrdinal(a, b);
        }

        static int Rank(JToken t)
        {
            if (t == null || t.Type == JTokenType.Null)
                return 0;
            switch (t.Type)
            {
                case JTokenType.Boolean:
                    return (bool)t ? 2 : 1;
                case JTokenType.Integer:
                case JTokenType.Float:
                    return 3;
                case JTokenType.String:
                    return 4;
                default:
                    return 5;
            }
        }

        /// <summary>Firebase's order of values: null, false, true, numbers, strings, objects.</summary>
        static int CompareValues(JToken a, JToken b)
        {
            int ra = Rank(a), rb = Rank(b);
            if (ra != rb)
                return ra.CompareTo(rb);
            if (ra == 3)
                return ((double)a).CompareTo((double)b);
            if (ra == 4)
                return string.CompareOrdinal((string)a, (string)b);
            return 0;
        }

        static JToken At(JToken node, string[] path, int from)
        {
            for (int i = from; i < path.Length && node != null; i++)
                node = node is JObject obj ? obj[path[i]] : null;
            return node;
        }

        static JToken Get(string[] path)
        {
            if (path.Length > 0 && path[0] == ".info")
                return At(new JObject { ["serverTimeOffset"] = 0L }, path, 1);
            return At(root, path, 0);
        }

        /// <summary>The query's children in its order, after its bounds and limit.</summary>
        static List<KeyValuePair<string, JToken>> Window(Query q)
        {
            JObject node = Get(q.path) as JObject;
            List<KeyValuePair<string, JToken>> items = node == null
                ? new List<KeyValuePair<string, JToken>>()
                : node.Properties().Select(p => new KeyValuePair<string, JToken>(p.Name, p.Value)).ToList();
            Func<KeyValuePair<string, JToken>, JToken> sortValue = null;
            if (q.order == Query.Order.Value)
                sortValue = kv => kv.Value;
            else if (q.order == Query.Order.Child)
                sortValue = kv => At(kv.Value, Split(q.orderChild), 0);
            Comparison<KeyValuePair<string, JToken>> compare = (x, y) =>
            {
                int c = sortValue == null ? 0 : CompareValues(sortValue(x), sortValue(y));
                return c != 0 ? c : CompareKeys(x.Key, y.Key);
            };
            items.Sort(compare);
            Func<KeyValuePair<string, JToken>, JToken, string, int> toBound = (kv, value, key) =>
            {
                int c;
                if (sortValue == null)
                    c = CompareKeys(kv.Key, value is JValue v && v.Value != null ? Convert.ToString(v.Value, CultureInfo.InvariantCulture) : "");
                else
                {
                    c = CompareValues(sortValue(kv), value);
                    if (c == 0 && key != null)
                        c = CompareKeys(kv.Key, key);
                }
                return c;
            };
            if (q.hasStart)
                items = items.Where(kv => toBound(kv, q.start, q.startKey) >= 0).ToList();
            if (q.hasEnd)
                items = items.Where(kv => toBound(kv, q.end, q.endKey) <= 0).ToList();
            if (q.limitFirst > 0 && items.Count > q.limitFirst)
                items = items.Take(q.limitFirst).ToList();
            if (q.limitLast > 0 && items.Count > q.limitLast)
                items = items.Skip(items.Count - q.limitLast).ToList();
            return items;
        }

        /// <summary>What a snapshot of the query holds: the node itself, or for a filtered query its window.</summary>
        static JToken ValueOf(Query q)
        {
            if (!q.Filtered)
                return Get(q.path);
            JObject window = new JObject();
            foreach (KeyValuePair<string, JToken> kv in Window(q))
                window[kv.Key] = kv.Value;
            return window.Count == 0 ? null : window;
        }

        // ---- reads and writes ----

        internal static DataSnapshot Read(Query q)
        {
            lock (gate)
            {
                Ensure();
                JToken value = ValueOf(q);
                return new DataSnapshot(q.path, value == null ? null : value.DeepClone());
            }
        }

        internal static JToken ReadAt(string[] path)
        {
            lock (gate)
            {
                Ensure();
                JToken value = Get(path);
                return value == null ? null : value.DeepClone();
            }
        }

        /// <summary>Sets each path to its value (null deletes), saves, and posts the listeners' events.</summary>
        internal static void Write(IList<KeyValuePair<string[], JToken>> writes)
        {
            // Every write is accepted as given; no security rules or validation run, whereas the
            // real service can refuse a write.
            lock (gate)
            {
                Ensure();
                foreach (KeyValuePair<string[], JToken> w in writes)
                    Put(w.Key, Normalize(w.Value));
                Save();
                // Firebase's order: removed, added, changed, then value.
                Listen[] order = { Listen.ChildRemoved, Listen.ChildAdded, Listen.ChildChanged, Listen.Value };
                foreach (Listener l in listeners.OrderBy(l => Array.IndexOf(order, l.kind)).ToList())
                {
                    if (l.active && writes.Any(w => Related(w.Key, l.query.path)))
                        Notify(l);
                }
                Functions.AfterWrite(writes);
            }
        }

        internal static void Write(string[] path, JToken value)
        {
            Write(new[] { new KeyValuePair<string[], JToken>(path, value) });
        }

        static void Put(string[] path, JToken value)
        {
            if (path.Length == 0)
            {
                root = value;
                return;
            }
            if (!(root is JObject))
            {
                if (value == null)
                    return;
                root = new JObject();
            }
            List<JObject> chain = new List<JObject> { (JObject)root };
            for (int i = 0; i < path.Length - 1; i++)
            {
                JObject next = chain[i][path[i]] as JObject;
                if (next == null)
                {
                    if (value == null)
                        return;
                    next = new JObject();
                    chain[i][path[i]] = next;
                }
                chain.Add(next);
            }
            string last = path[path.Length - 1];
            if (value == null)
                chain[chain.Count - 1].Remove(last);
            else
                chain[chain.Count - 1][last] = value;
            for (int i = chain.Count - 1; i > 0 && chain[i].Count == 0; i--)
                chain[i - 1].Remove(path[i - 1]);
            if (((JObject)root).Count == 0)
                root = null;
        }

        /// <summary>A time-ordered unique key: 8 characters of milliseconds, then 12 random ones counted up within a millisecond.</summary>
        internal static string PushKey()
        {
            lock (gate)
            {
                long now = Math.Max(DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), lastPushTime);
                if (now == lastPushTime)
                {
                    int i = pushRandom.Length - 1;
                    while (i >= 0 && pushRandom[i] == 63)
                        pushRandom[i--] = 0;
                    if (i >= 0)
                        pushRandom[i]++;
                }
                else
                {
                    for (int i = 0; i < pushRandom.Length; i++)
                        pushRandom[i] = random.Next(64);
                }
                lastPushTime = now;
                char[] key = new char[20];
                for (int i = 7; i >= 0; i--)
                {
                    key[i] = PushChars[(int)(now % 64)];
                    now /= 64;
                }
                for (int i = 0; i < pushRandom.Length; i++)
                    key[8 + i] = PushChars[pushRandom[i]];
                return new string(key);
            }
        }

        // ---- listeners ----

        internal static void Subscribe(Query query, Listen kind, Delegate handler)
        {
            if (handler == null)
                return;
            lock (gate)
            {
                Ensure();
                Listener l = new Listener { query = query, kind = kind, handler = handler };
                listeners.Add(l);
                if (kind == Listen.Value)
                {
                    JToken value = ValueOf(query);
                    l.value = ToJson(value);
                    PostValue(l, value);
                    return;
                }
                List<KeyValuePair<string, JToken>> window = Window(query);
                l.children = window.Select(kv => new KeyValuePair<string, string>(kv.Key, kv.Value.ToString(Formatting.None))).ToList();
                if (kind == Listen.ChildAdded)
                {
                    foreach (KeyValuePair<string, JToken> kv in window)
                        PostChild(l, kv.Key, kv.Value);
                }
            }
        }

        internal static void Unsubscribe(Query query, Listen kind, Delegate handler)
        {
            lock (gate)
            {
                Ensure();
                Listener l = listeners.FirstOrDefault(x => x.kind == kind && x.query.Equals(query) && Equals(x.handler, handler));
                if (l == null)
                    return;
                l.active = false;
                listeners.Remove(l);
            }
        }

        /// <summary>Compares the listener's last view with the tree now and posts what changed.</summary>
        static void Notify(Listener l)
        {
            if (l.kind == Listen.Value)
            {
                JToken value = ValueOf(l.query);
                string json = ToJson(value);
                if (json != l.value)
                {
                    l.value = json;
                    PostValue(l, value);
                }
                return;
            }
            List<KeyValuePair<string, JToken>> window = Window(l.query);
            List<KeyValuePair<string, string>> now = window.Select(kv => new KeyValuePair<string, string>(kv.Key, kv.Value.ToString(Formatting.None))).ToList();
            Dictionary<string, string> before = l.children.ToDictionary(kv => kv.Key, kv => kv.Value);
            HashSet<string> after = new HashSet<string>(now.Select(kv => kv.Key));
            if (l.kind == Listen.ChildRemoved)
            {
                foreach (KeyValuePair<string, string> old in l.children.Where(kv => !after.Contains(kv.Key)))
                    PostChild(l, old.Key, Parse(old.Value));
            }
            for (int i = 0; i < now.Count; i++)
            {
                string was;
                bool known = before.TryGetValue(now[i].Key, out was);
                if ((!known && l.kind == Listen.ChildAdded) || (known && was != now[i].Value && l.kind == Listen.ChildChanged))
                    PostChild(l, now[i].Key, window[i].Value);
            }
            l.children = now;
        }

        static void PostValue(Listener l, JToken value)
        {
            ValueChangedEventArgs args = new ValueChangedEventArgs(new DataSnapshot(l.query.path, value == null ? null : value.DeepClone()));
            EventHandler<ValueChangedEventArgs> handler = (EventHandler<ValueChangedEventArgs>)l.handler;
            Engine.Post(() =>
            {
                if (l.active)
                    handler(l.query, args);
            });
        }

        static void PostChild(Listener l, string key, JToken value)
        {
            ChildChangedEventArgs args = new ChildChangedEventArgs(new DataSnapshot(l.query.path.Concat(new[] { key }).ToArray(), value.DeepClone()));
            EventHandler<ChildChangedEventArgs> handler = (EventHandler<ChildChangedEventArgs>)l.handler;
            Engine.Post(() =>
            {
                if (l.active)
                    handler(l.query, args);
            });
        }
    }
}
