// Stand-in for Firebase Realtime Database (a game's server, not rebuilt): references, queries,
// snapshots and transactions over the in-memory JSON tree of DatabaseTree.cs. Writes finish at
// once; events reach the handlers on the main thread at the next frame. References and queries
// are equal when they name the same path and query, as the callers' dictionaries need.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Firebase.Database
{
    public sealed class FirebaseDatabase
    {
        static readonly FirebaseDatabase instance = new FirebaseDatabase();

        FirebaseDatabase()
        {
        }

        public static FirebaseDatabase DefaultInstance
        {
            get { return instance; }
        }

        public DatabaseReference RootReference
        {
            get { return new DatabaseReference(new string[0]); }
        }

        /// <summary>The stand-in is always online.</summary>
        public void GoOnline()
        {
        }

        /// <summary>
        /// The host's hook for a write by another client (or the back end): sets the raw JSON at
        /// the path ("null" deletes) and raises the listeners' events on the main thread.
        /// </summary>
        public static void ServerWrite(string path, string json)
        {
            Tree.Write(Tree.Split(path), Tree.Parse(json));
        }
    }

    /// <summary>A location with optional order, bounds and limit; DatabaseReference is the plain location.</summary>
    public class Query
    {
        internal enum Order
        {
            None,
            Key,
            Value,
            Child
        }

        internal readonly string[] path;
        internal Order order;
        internal string orderChild;
        internal bool hasStart;
        internal JToken start;
        internal string startKey;
        internal bool hasEnd;
        internal JToken end;
        internal string endKey;
        internal int limitFirst;
        internal int limitLast;

        internal Query(string[] path)
        {
            this.path = path;
        }

        /// <summary>The plain location this query reads.</summary>
        public DatabaseReference Reference
        {
            get { return new DatabaseReference(path); }
        }

        internal bool Filtered
        {
            get { return order != Order.None || hasStart || hasEnd || limitFirst > 0 || limitLast > 0; }
        }

        /// <summary>The path and query parameters, for equality.</summary>
        string Id
        {
            get
            {
                string id = "/" + string.Join("/", path);
                if (!Filtered)
                    return id;
                return id + "?" + order + ":" + orderChild
                    + "|" + (hasStart ? start.ToString(Newtonsoft.Json.Formatting.None) + "," + startKey : "")
                    + "|" + (hasEnd ? end.ToString(Newtonsoft.Json.Formatting.None) + "," + endKey : "")
                    + "|" + limitFirst + "|" + limitLast;
            }
        }

        public override bool Equals(object obj)
        {
            Query other = obj as Query;
            return other != null && other.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public event EventHandler<ValueChangedEventArgs> ValueChanged
        {
            add { Tree.Subscribe(this, Listen.Value, value); }
            remove { Tree.Unsubscribe(this, Listen.Value, value); }
        }

        public event EventHandler<ChildChangedEventArgs> ChildAdded
        {
            add { Tree.Subscribe(this, Listen.ChildAdded, value); }
            remove { Tree.Unsubscribe(this, Listen.ChildAdded, value); }
        }

        public event EventHandler<ChildChangedEventArgs> ChildChanged
        {
            add { Tree.Subscribe(this, Listen.ChildChanged, value); }
            remove { Tree.Unsubscribe(this, Listen.ChildChanged, value); }
        }

        public event EventHandler<ChildChangedEventArgs> ChildRemoved
        {
            add { Tree.Subscribe(this, Listen.ChildRemoved, value); }
            remove { Tree.Unsubscribe(this, Listen.ChildRemoved, value); }
        }

        /// <summary>Answers at once; a read made offline is answered once the phone is online again, as the SDK does.</summary>
        public Task<DataSnapshot> GetValueAsync()
        {
            if (UnityEngine.Application.internetReachability != UnityEngine.NetworkReachability.NotReachable)
                return Done.Ok(Tree.Read(this));
            TaskCompletionSource<DataSnapshot> answer = new TaskCompletionSource<DataSnapshot>();
            Action online = null;
            online = () =>
            {
                if (UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable)
                    UnityEngine.Engine.Post(online);
                else
                    answer.SetResult(Tree.Read(this));
            };
            UnityEngine.Engine.Post(online);
            return answer.Task;
        }

        public Query OrderByChild(string path)
        {
            return Ordered(Order.Child, path);
        }

        public Query OrderByKey()
        {
            return Ordered(Order.Key, null);
        }

        public Query OrderByValue()
        {
            return Ordered(Order.Value, null);
        }

        Query Ordered(Order by, string child)
        {
            if (order != Order.None)
                throw new ArgumentException("You can't combine multiple orderBy calls.");
            Query q = new Query(path).CopyFrom(this);
            q.order = by;
            q.orderChild = child;
            return q;
        }

        public Query StartAt(string value)
        {
            return Bounded(Value(value), null, true, false);
        }

        public Query StartAt(double value)
        {
            return Bounded(new JValue(value), null, true, false);
        }

        public Query StartAt(bool value)
        {
            return Bounded(new JValue(value), null, true, false);
        }

        public Query StartAt(string value, string key)
        {
            return Bounded(Value(value), key, true, false);
        }

        public Query StartAt(double value, string key)
        {
            return Bounded(new JValue(value), key, true, false);
        }

        public Query StartAt(bool value, string key)
        {
            return Bounded(new JValue(value), key, true, false);
        }

        public Query EndAt(string value)
        {
            return Bounded(Value(value), null, false, true);
        }

        public Query EndAt(double value)
        {
            return Bounded(new JValue(value), null, false, true);
        }

        public Query EndAt(bool value)
        {
            return Bounded(new JValue(value), null, false, true);
        }

        public Query EndAt(string value, string key)
        {
            return Bounded(Value(value), key, false, true);
        }

        public Query EndAt(double value, string key)
        {
            return Bounded(new JValue(value), key, false, true);
        }

        public Query EndAt(bool value, string key)
        {
            return Bounded(new JValue(value), key, false, true);
        }

        public Query EqualTo(string value)
        {
            return Bounded(Value(value), null, true, true);
        }

        public Query EqualTo(double value)
        {
            return Bounded(new JValue(value), null, true, true);
        }

        public Query EqualTo(bool value)
        {
            return Bounded(new JValue(value), null, true, true);
        }

        public Query EqualTo(string value, string key)
        {
            return Bounded(Value(value), key, true, true);
        }

        public Query EqualTo(double value, string key)
        {
            return Bounded(new JValue(value), key, true, true);
        }

        public Query EqualTo(bool value, string key)
        {
            return Bounded(new JValue(value), key, true, true);
        }

        static JValue Value(string value)
        {
            return value == null ? JValue.CreateNull() : new JValue(value);
        }

        Query Bounded(JValue value, string key, bool setStart, bool setEnd)
        {
            if ((setStart && hasStart) || (setEnd && hasEnd))
                throw new ArgumentException("The query's " + (setStart && hasStart ? "starting" : "ending") + " point was already set (by another call to StartAt, EndAt or EqualTo).");
            Query q = new Query(path).CopyFrom(this);
            if (setStart)
            {
                q.hasStart = true;
                q.start = value;
                q.startKey = key;
            }
            if (setEnd)
            {
                q.hasEnd = true;
                q.end = value;
                q.endKey = key;
            }
            return q;
        }

        public Query LimitToFirst(int limit)
        {
            return Limited(limit, true);
        }

        public Query LimitToLast(int limit)
        {
            return Limited(limit, false);
        }

        Query Limited(int limit, bool first)
        {
            if (limit <= 0)
                throw new ArgumentException("The limit must be a positive number.");
            if (limitFirst > 0 || limitLast > 0)
                throw new ArgumentException("The limit was already set (by another call to LimitToFirst or LimitToLast).");
            Query q = new Query(path).CopyFrom(this);
            if (first)
                q.limitFirst = limit;
            else
                q.limitLast = limit;
            return q;
        }

        Query CopyFrom(Query other)
        {
            order = other.order;
            orderChild = other.orderChild;
            hasStart = other.hasStart;
            start = other.start;
            startKey = other.startKey;
            hasEnd = other.hasEnd;
            end = other.end;
            endKey = other.endKey;
            limitFirst = other.limitFirst;
            limitLast = other.limitLast;
            return this;
        }
    }

    public sealed class DatabaseReference : Query
    {
        internal DatabaseReference(string[] path) : base(path)
        {
        }

        /// <summary>The last part of the path; null at the root.</summary>
        public string Key
        {
            get { return path.Length == 0 ? null : path[path.Length - 1]; }
        }

        /// <summary>The location one level up; null at the root.</summary>
        public DatabaseReference Parent
        {
            get { return path.Length == 0 ? null : new DatabaseReference(path.Take(path.Length - 1).ToArray()); }
        }

        /// <summary>A path of one or more parts split by '/'; leading, trailing and double slashes are ignored.</summary>
        public DatabaseReference Child(string pathString)
        {
            return new DatabaseReference(Tree.Join(path, pathString));
        }

        /// <summary>A child with a new time-ordered unique key; nothing is written.</summary>
        public DatabaseReference Push()
        {
            return Child(Tree.PushKey());
        }

        /// <summary>Writes a string, bool, number, dictionary or list; null deletes.</summary>
        public Task SetValueAsync(object value)
        {
            JToken token;
            try
            {
                token = Tree.FromObject(value);
            }
            catch (ArgumentException e)
            {
                return Done.Fail(e.Message);
            }
            Tree.Write(path, token);
            return Done.Ok();
        }

        public Task SetRawJsonValueAsync(string jsonValue)
        {
            JToken token;
            try
            {
                token = jsonValue == null ? null : Tree.Parse(jsonValue);
            }
            catch (Newtonsoft.Json.JsonException e)
            {
                return Done.Fail("Failed to parse JSON: " + e.Message);
            }
            Tree.Write(path, token);
            return Done.Ok();
        }

        /// <summary>Sets each child path (keys may hold several parts, as "/a/b/") in one write.</summary>
        public Task UpdateChildrenAsync(IDictionary<string, object> update)
        {
            List<KeyValuePair<string[], JToken>> writes = new List<KeyValuePair<string[], JToken>>();
            try
            {
                foreach (KeyValuePair<string, object> kv in update)
                    writes.Add(new KeyValuePair<string[], JToken>(Tree.Join(path, kv.Key), Tree.FromObject(kv.Value)));
            }
            catch (ArgumentException e)
            {
                return Done.Fail(e.Message);
            }
            Tree.Write(writes);
            return Done.Ok();
        }

        public Task RemoveValueAsync()
        {
            Tree.Write(path, null);
            return Done.Ok();
        }

        /// <summary>Runs the handler once with the current value and writes what it returns.</summary>
        public Task<DataSnapshot> RunTransaction(Func<MutableData, TransactionResult> transaction)
        {
            // The handler runs exactly once here, on the value already stored, and its result is
            // written straight away; the SDK may call it several times, first with a locally
            // cached value that can be null, and runs it again whenever the server's value turns
            // out to differ.
            MutableData data = new MutableData(Tree.ReadAt(path));
            TransactionResult result;
            try
            {
                result = transaction(data);
            }
            catch (Exception e)
            {
                return Task.FromException<DataSnapshot>(e);
            }
            if (result == null)
                return Done.Fail<DataSnapshot>("The transaction was aborted.");
            Tree.Write(path, result.data.data);
            return Done.Ok(Tree.Read(this));
        }

        /// <summary>The location's URL, as the real one prints it.</summary>
        public override string ToString()
        {
            // The host part is a fixed placeholder in this stub; the SDK prints the URL of the
            // app's configured database.
            return "https://your-project-id.firebaseio.com/" + string.Join("/", path);
        }
    }

    public sealed class DataSnapshot
    {
        readonly string[] path;
        readonly JToken data;

        internal DataSnapshot(string[] path, JToken data)
        {
            this.path = path;
            this.data = data;
        }

        public string Key
        {
            get { return path.Length == 0 ? null : path[path.Length - 1]; }
        }

        /// <summary>long, double, bool, string, Dictionary&lt;string, object&gt;, List&lt;object&gt;, or null when absent.</summary>
        public object Value
        {
            get { return Tree.ToValue(data); }
        }

        public bool HasChildren
        {
            get { return data is JObject obj && obj.Count > 0; }
        }

        public DatabaseReference Reference
        {
            get { return new DatabaseReference(path); }
        }

        /// <summary>The value as JSON; null when absent.</summary>
        public string GetRawJsonValue()
        {
            return Tree.ToJson(data);
        }
    }

    public sealed class MutableData
    {
        internal JToken data;

        internal MutableData(JToken data)
        {
            this.data = data;
        }

        public object Value
        {
            get { return Tree.ToValue(data); }
            set { data = Tree.FromObject(value); }
        }
    }

    public sealed class TransactionResult
    {
        internal readonly MutableData data;

        TransactionResult(MutableData data)
        {
            this.data = data;
        }

        public static TransactionResult Success(MutableData resultData)
        {
            return new TransactionResult(resultData);
        }
    }

    public sealed class DatabaseError
    {
        internal DatabaseError(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    public sealed class ValueChangedEventArgs : EventArgs
    {
        internal ValueChangedEventArgs(DataSnapshot snapshot)
        {
            Snapshot = snapshot;
        }

        public DataSnapshot Snapshot { get; private set; }

        /// <summary>Always null: the stand-in's listeners are not refused.</summary>
        public DatabaseError DatabaseError
        {
            get { return null; }
        }
    }

    public sealed class ChildChangedEventArgs : EventArgs
    {
        internal ChildChangedEventArgs(DataSnapshot snapshot)
        {
            Snapshot = snapshot;
        }

        public DataSnapshot Snapshot { get; private set; }

        /// <summary>Always null: the stand-in's listeners are not refused.</summary>
        public DatabaseError DatabaseError
        {
            get { return null; }
        }
    }
}
